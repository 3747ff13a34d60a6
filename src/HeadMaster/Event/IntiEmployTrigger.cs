/*
 * Generates junior talent visits in the same way as the senior trigger, with EmployInti entries
 * and an Inti hire check. OnStart and OnStop queue IntiEmployStart and IntiEmployStop, and each
 * allowed work call queues IntiEmployWork with level, subject, birth year, wage, cost and fee, or
 * nothing when no affordable level is found.
 */
using System.Collections.Generic;
using HeadMaster.Conf;
using HeadMaster.Data;

namespace HeadMaster.Event
{
    /// <summary>
    /// 初级人才来访触发器
    /// </summary>
    public class IntiEmployTrigger : CommonTrigger
    {
        public IntiEmployTrigger(SchoolInfo school, IEventManager manager) : base(school, manager)
        {
        }

        protected override void OnStart()
        {
            EventInfo ev = _event_manager.AllocEvent();
            ev._name = "IntiEmployStart";
            _event_manager.AppendEvent(ev);
        }

        protected override void OnWork()
        {
            if (!_school_info.TeacherInfo.CanEmploy(EmployType.Inti))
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
            ev._name = "IntiEmployWork";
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
            ev._name = "IntiEmployStop";
            _event_manager.AppendEvent(ev);
        }

        /// <summary>
        /// Picks the EmployInti entry for the school's level and reads its costs, fees, weights and
        /// levels by a shared index, so all need at least costs.Count items.
        /// </summary>
        private int RandomLevel(out int wage, out int cost, out int fee)
        {
            fee = wage = cost = 0;
            EmployInti inti = null;
            foreach (EmployInti e in ConfManager.Instance.EmployIntis)
            {
                // The loop keeps going after a match, so the last entry for the level is used.
                if (e.school_level == _school_info.Level)
                {
                    inti = e;
                }
            }
            if (inti == null)
            {
                return -1;
            }
            int total = 0;
            List<int> checks = new List<int>();
            for (int i = 0; i < inti.costs.Count; ++i)
            {
                // Only options whose cost plus fee the school can pay take part, and only their
                // weights are summed.
                if (_school_info.Money >= (inti.costs[i] + inti.fees[i]))
                {
                    checks.Add(i);
                    total += inti.weights[i];
                }
            }
            if (checks.Count == 0)
            {
                return -1;
            }
            // Draw against the eligible weights: with 2 and 6 (total 8), a draw of 5 skips the
            // first (5 ≥ 2), leaves 3 and picks the second. A draw not below the total returns -1.
            int value = ConfManager.Instance.Random(0, total);
            foreach (int i in checks)
            {
                if (value < inti.weights[i])
                {
                    // The wage is looked up in the teacher-level table for the chosen level.
                    wage = ConfManager.Instance.TeacherLevels[inti.levels[i]].wage;
                    cost = inti.costs[i];
                    fee = inti.fees[i];
                    return inti.levels[i];
                }
                value -= inti.weights[i];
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
                // A subject for which CheckTeacher returns false gets its weight multiplied by
                // 100, so weights 1 and 4 with the first failing become 100 and 4.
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
            // Returned only if the draw is not below the summed weights.
            return 1;
        }

        private int RandomBirth(int level)
        {
            // The birth year is derived by subtracting an age drawn for this level from the
            // current year.
            return _school_info.TimeManager.CurrentYear - ConfManager.Instance.RandomTeacherAge(level);
        }
    }
}
