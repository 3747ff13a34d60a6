/*
 * Base for the event triggers: its start, work and stop hooks do nothing, and OnCheck returns
 * false on any date listed in the configured trigger points and true otherwise.
 */
using HeadMaster.Conf;
using HeadMaster.Data;

namespace HeadMaster.Event
{
    /// <summary>
    /// 事件触发器基类
    /// 实现基本的配置触发事件
    /// </summary>
    public class CommonTrigger : EventTrigger
    {
        public CommonTrigger(SchoolInfo school, IEventManager manager) : base(school, manager)
        {
        }

        protected override void OnStart()
        {
        }

        protected override void OnWork()
        {
        }

        protected override void OnStop()
        {
        }

        protected override bool OnCheck()
        {
            int m = _school_info.TimeManager.CurrentMonth;
            int d = _school_info.TimeManager.CurrentDay;
            foreach (TriggerPoint p in ConfManager.Instance.TriggerPoints)
            {
                // Only month and day are compared, so a trigger point matches in every year; month
                // 9, day 1 matches 1 September of each year.
                if (p.month == m && p.day == d)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
