/*
 * Produces single-teacher offers through the event manager. OnStart and OnStop append marker
 * events. When the teacher info allows self employment, OnWork draws a level with its wage, a
 * subject and a birth year, and sends them in one SelfEmployWork event. Level and subject are both
 * weighted random picks from configuration.
 */
using UnityEngine;
using System.Collections.Generic;
using HeadMaster.Conf;
using HeadMaster.Data;

namespace HeadMaster.Event
{
    public class SelfEmployTrigger : CommonTrigger
    {

        public SelfEmployTrigger(SchoolInfo school, IEventManager manager)
            : base(school, manager)
        {
        }

        protected override void OnStart()
        {
            EventInfo e = _event_manager.AllocEvent();
            e._name = "SelfEmployStart";
            _event_manager.AppendEvent(e);
        }

        protected override void OnWork()
        {
            if(!_school_info.TeacherInfo.CanEmploy(EmployType.Self))
                return;
            int wage;
            int level = RandomLevel(out wage);
            if(level < 0)
                return;
            EventInfo e = _event_manager.AllocEvent();
            e._name = "SelfEmployWork";
            e._args["level"] = level;
            e._args["subject"] = RandomSubject();
            e._args["birth"] = RandomBirth(level);
            e._args["wage"] = wage;
            _event_manager.AppendEvent(e);
        }

        protected override void OnStop()
        {
            EventInfo e = _event_manager.AllocEvent();
            e._name = "SelfEmployStop";
            _event_manager.AppendEvent(e);
        }

        /// <summary>
        /// The loop has no break, so the last EmploySelf entry matching the school level is used.
        /// It returns -1 when no entry matches or the draw passes every weight, and OnWork then
        /// appends nothing.
        /// </summary>
        private int RandomLevel(out int wage)
        {
            wage = 0;
            EmploySelf self = null;
            foreach(EmploySelf e in ConfManager.Instance.EmploySelfs)
            {
                if(e.school_level == _school_info.Level)
                {
                    self = e;
                }
            }
            if(self == null)
                return -1;
            int r = ConfManager.Instance.Random(0, self.total_weight);
            for(int i = 0;i < self.weights.Count;++ i)
            {
                if(r < self.weights[i])
                {
                    wage = ConfManager.Instance.TeacherLevels[self.levels[i]].wage;
                    return self.levels[i];
                }
                r -= self.weights[i];
            }
            return -1;
        }

        private int RandomSubject()
        {
            int total_weight = 0;
            int w;
            List<TeachSubject> subjects = new List<TeachSubject>();
            Dictionary<int, int> weights = new Dictionary<int, int>();
            foreach(TeachSubject sub in ConfManager.Instance.TeachSubjects.Values)
            {
                subjects.Add(sub);
                // Subjects failing CheckTeacher get a hundredfold weight. For example, weights 2
                // and 3 with the second failing become 2 and 300, out of a total of 302.
                if(_school_info.TeacherInfo.CheckTeacher(sub.id))
                    w = sub.weight;
                else w = sub.weight * 100;
                total_weight += w;
                weights[sub.id] = w;
            }
            int r = ConfManager.Instance.Random(0, total_weight);
            foreach(TeachSubject sub in subjects)
            {
                if(r < weights[sub.id])
                    return sub.id;
                r -= weights[sub.id];
            }
            // A draw past every weight falls back to subject id 1.
            return 1;
        }

        private int RandomBirth(int level)
        {
            // The birth year is the current year minus a random age for the level; year 100 with
            // age 35 gives 65.
            return _school_info.TimeManager.CurrentYear - ConfManager.Instance.RandomTeacherAge(level);
        }
    }
}
