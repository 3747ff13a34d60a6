/*
 * Generates senior talent visits. OnStart and OnStop queue HeadEmployStart and HeadEmployStop.
 * Each work call, if a Head hire is allowed, picks an affordable level by weight, a weighted
 * subject and a birth year, and queues HeadEmployWork with them plus wage, cost and fee. When
 * RandomLevel returns -1 no event is queued.
 */
using System.Collections.Generic;
using HeadMaster.Conf;
using HeadMaster.Data;

namespace HeadMaster.Event
{
    /// <summary>
    /// 高级人才来访触发器
    /// </summary>
    public class HeadEmployTrigger : CommonTrigger
    {
        public HeadEmployTrigger(SchoolInfo school, IEventManager manager) : base(school, manager)
        {
        }

        protected override void OnStart()
        {
            EventInfo ev = _event_manager.AllocEvent();
            ev._name = "HeadEmployStart";
            _event_manager.AppendEvent(ev);
        }

        protected override void OnWork()
        {
            if (!_school_info.TeacherInfo.CanEmploy(EmployType.Head))
            {
                return;
            }
            int wage, cost, fee;
            int level = RandomLevel(out wage, out cost, out fee);
            if (level < 0)
            {
                return;
            }
            EventInfo ev = _event_manager.AllocEvent();
            ev._name = "HeadEmployWork";
            ev._args["level"] = level;
            ev._args["subject"] = RandomSubject();
            ev._args["birth"] = RandomBirth(level);
            ev._args["wage"] = wage;
            ev._args["cost"] = cost;
            ev._args["fee"] = fee;
            _event_manager.AppendEvent(ev);
        }

        protected override void OnStop()
        {
            EventInfo ev = _event_manager.AllocEvent();
            ev._name = "HeadEmployStop";
            _event_manager.AppendEvent(ev);
        }

        /// <summary>
        /// Uses the EmployHead entry for the school's level; its costs, fees, weights and levels
        /// lists are read by the same index, so each needs at least costs.Count items.
        /// </summary>
        private int RandomLevel(out int wage, out int cost, out int fee)
        {
            fee = wage = cost = 0;
            EmployHead head = null;
            foreach (EmployHead e in ConfManager.Instance.EmployHeads)
            {
                // There is no break, so if several entries share the school's level the last one
                // wins.
                if (e.school_level == _school_info.Level)
                {
                    head = e;
                }
            }
            if (head == null)
            {
                return -1;
            }
            int total = 0;
            List<int> checks = new List<int>();
            for (int i = 0; i < head.costs.Count; ++i)
            {
                // An option is eligible only when the school's money covers its cost plus fee;
                // only eligible weights enter the total.
                if (_school_info.Money >= (head.costs[i] + head.fees[i]))
                {
                    checks.Add(i);
                    total += head.weights[i];
                }
            }
            if (checks.Count < 1)
            {
                return -1;
            }
            // Weighted pick: eligible weights 3 and 5 give total 8; a draw of 4 fails 4 < 3, drops
            // to 1 and picks the second option. A draw not below the summed weights falls through
            // to -1.
            int value = ConfManager.Instance.Random(0, total);
            foreach (int i in checks)
            {
                if (value < head.weights[i])
                {
                    // The wage comes from the teacher-level table for the chosen level, not from
                    // the EmployHead entry.
                    wage = ConfManager.Instance.TeacherLevels[head.levels[i]].wage;
                    cost = head.costs[i];
                    fee = head.fees[i];
                    return head.levels[i];
                }
                value -= head.weights[i];
            }
            return -1;
        }
        
        private int RandomSubject()
        {
            int total = 0, weight;
            List<TeachSubject> subjects = new List<TeachSubject>();
            Dictionary<int, int> cache = new Dictionary<int, int>();
            foreach (TeachSubject s in ConfManager.Instance.TeachSubjects.Values)
            {
                subjects.Add(s);
                // Subjects for which CheckTeacher returns false get 100 times their weight:
                // weights 2 and 3 with the second failing become 2 and 300, total 302.
                if (_school_info.TeacherInfo.CheckTeacher(s.id))
                {
                    weight = s.weight;
                }
                else
                {
                    weight = s.weight * 100;
                }
                total += weight;
                cache[s.id] = weight;
            }
            int value = ConfManager.Instance.Random(0, total);
            foreach (TeachSubject s in subjects)
            {
                if (value < cache[s.id])
                {
                    return s.id;
                }
                value -= cache[s.id];
            }
            // Reached only when the draw is not below the summed weights; subject id 1 is then the
            // default.
            return 1;
        }
        
        private int RandomBirth(int level)
        {
            // Birth year is the current year minus an age drawn for the level, e.g. year 30 with
            // age 25 gives 5.
            return _school_info.TimeManager.CurrentYear - ConfManager.Instance.RandomTeacherAge(level);
        }
    }
}
