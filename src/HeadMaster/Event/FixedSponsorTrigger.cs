/*
 * Queues one FixedSponsor event on each work pass, but only when the configured fixed sponsorship
 * for the school's current level is positive. OnCheck always returns true.
 */
using HeadMaster.Conf;
using HeadMaster.Data;

namespace HeadMaster.Event
{
    /// <summary>
    /// 固定赞助触发器：当前学校层次有固定赞助时发 FixedSponsor
    /// </summary>
    public class FixedSponsorTrigger : CommonTrigger
    {
        public FixedSponsorTrigger(SchoolInfo school, IEventManager manager) : base(school, manager)
        {
        }

        protected override void OnWork()
        {
            // A zero or negative fixed_sponsor means this level has no sponsorship, so no event is
            // allocated.
            if (ConfManager.Instance.SchoolLevels[_school_info.Level].fixed_sponsor <= 0)
                return;
            EventInfo e = _event_manager.AllocEvent();
            e._name = "FixedSponsor";
            _event_manager.AppendEvent(e);
        }

        protected override bool OnCheck()
        {
            return true;
        }
    }
}
