/*
 * Checks each configured school activity on every work call and queues an event for the ones this
 * school qualifies for this year: ActiveAsk on the activity's ask date, ActiveHold on its hold
 * date. OnCheck returns true on every date, replacing the base trigger-point test.
 */
using HeadMaster.Conf;
using HeadMaster.Data;

namespace HeadMaster.Event
{
    /// <summary>
    /// 活动处理触发器
    /// 对一些特定的全校活动进行处理
    /// </summary>
    public class ActiveDealTrigger : CommonTrigger
    {
        public ActiveDealTrigger(SchoolInfo school, IEventManager manager) : base(school, manager)
        {
        }

        protected override void OnWork()
        {
            EventInfo e;
            int cy = _school_info.TimeManager.CurrentYear;
            int cm = _school_info.TimeManager.CurrentMonth;
            int cd = _school_info.TimeManager.CurrentDay;
            foreach (SchoolActive s in ConfManager.Instance.SchoolActives.Values)
            {
                // An activity is skipped while the school's level is below level_limit or the
                // current year is before start_year.
                if (s.level_limit > _school_info.Level)
                {
                    continue;
                }
                if (s.start_year > cy)
                {
                    continue;
                }
                // A positive times_year makes the activity run only in years divisible by it, e.g.
                // 4 allows year 8 and skips year 9; zero or less allows every year.
                if (s.times_year > 0 && (cy % s.times_year != 0))
                {
                    continue;
                }
                // The ask date is tested first, so when ask and hold dates coincide only ActiveAsk
                // is queued.
                if (cm == s.ask_month && cd == s.ask_day)
                {
                    e = _event_manager.AllocEvent();
                    e._name = "ActiveAsk";
                    e._args["id"] = s.id;
                    _event_manager.AppendEvent(e);
                }
                else if (cm == s.hold_month && cd == s.hold_day)
                {
                    // Hold fires if the school's record shows the activity held, or if nhold_desc
                    // is non-empty whatever that record says.
                    if (_school_info.ActivityInfo.GetActive(s.id) == (int)ActivityHold.Hold 
                        || s.nhold_desc != string.Empty)
                    {
                        e = _event_manager.AllocEvent();
                        e._name = "ActiveHold";
                        e._args["id"] = s.id;
                        _event_manager.AppendEvent(e);
                    }
                }
            }
        }

        protected override bool OnCheck()
        {
            return true;
        }
    }
}
