/*
 * Checks each configured student contest on every work call. On a contest's begin date it queues
 * ContestBegin. On its end date it has StudentInfo generate results for every configured grade,
 * then queues ContestEnd with the overall count and an encoded per-grade breakdown. Contests
 * before start_year or outside their times_year cycle are skipped.
 */
using System.Collections.Generic;
using HeadMaster.Base;
using HeadMaster.Conf;
using HeadMaster.Data;

namespace HeadMaster.Event
{
    /// <summary>
    /// 考试结算触发器
    /// 检查、生成学生考试结果
    /// </summary>
    public class ContestFinalTrigger : CommonTrigger
    {
        public ContestFinalTrigger(SchoolInfo school, IEventManager manager) : base(school, manager)
        {
        }

        protected override void OnWork()
        {
            EventInfo ev;
            int total = 0, ctotal;
            Dictionary<int, int> exam_statistics = new Dictionary<int, int>();
            int cy = _school_info.TimeManager.CurrentYear;
            int cm = _school_info.TimeManager.CurrentMonth;
            int cd = _school_info.TimeManager.CurrentDay;
            foreach (StudentCtest s in ConfManager.Instance.StudentCtests.Values)
            {
                if (s.start_year > cy)
                {
                    continue;
                }
                // A positive times_year limits the contest to years divisible by it, e.g. 3 allows
                // years 3, 6 and 9; zero or less allows every year.
                if (s.times_year > 0 && (cy % s.times_year != 0))
                {
                    continue;
                }
                if (cm == s.begin_month && cd == s.begin_day)
                {
                    ev = _event_manager.AllocEvent();
                    ev._name = "ContestBegin";
                    ev._args["id"] = s.id;
                    _event_manager.AppendEvent(ev);
                }
                else if (cm == s.end_month && cd == s.end_day)
                {
                    // total and exam_statistics are shared across the loop, so they are reset for
                    // each contest ending today.
                    total = 0;
                    exam_statistics.Clear();
                    foreach (int g in ConfManager.Instance.StudentGrades.Keys)
                    {
                        ctotal = _school_info.StudentInfo.GenerateCtest(g, s);
                        // Only grades with a positive count are recorded: grade 1 giving 12 and
                        // grade 2 giving 0 yields total 12 and a one-entry map.
                        if (ctotal > 0)
                        {
                            total += ctotal;
                            exam_statistics[g] = ctotal;
                        }
                    }
                    // No ContestEnd is queued when no grade produced results.
                    if (total > 0)
                    {
                        ev = _event_manager.AllocEvent();
                        ev._name = "ContestEnd";
                        ev._args["id"] = s.id;
                        ev._args["total"] = total;
                        ev._args["info"] = HashCodeTool.Encode(exam_statistics);
                        _event_manager.AppendEvent(ev);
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
