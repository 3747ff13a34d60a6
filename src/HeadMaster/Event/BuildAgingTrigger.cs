/*
 * Queues one argument-free BuildAging event on each work call in which the school's hardware
 * reports aging; OnCheck returns true, so configured trigger points are not consulted.
 */
using HeadMaster.Data;

namespace HeadMaster.Event
{
    /// <summary>
    /// 应校容老化触发器
    /// </summary>
    public class BuildAgingTrigger : CommonTrigger
    {
        public BuildAgingTrigger(SchoolInfo school, IEventManager manager) : base(school, manager)
        {
        }

        protected override void OnWork()
        {
            if (_school_info.HardwareInfo.HaveAging())
            {
                EventInfo ev = _event_manager.AllocEvent();
                ev._name = "BuildAging";
                _event_manager.AppendEvent(ev);
            }
        }

        protected override bool OnCheck()
        {
            return true;
        }
    }
}
