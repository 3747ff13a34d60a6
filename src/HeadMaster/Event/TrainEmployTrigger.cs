/*
 * Produces batch hiring offers through the event manager. OnStart and OnStop append marker events.
 * When the teacher info allows training employment, OnWork picks a subject and looks up the
 * training config for the school level and that subject. It sends the config's teacher level, a
 * random head count and that level's wage in one TrainEmployWork event.
 */
using UnityEngine;
using System.Collections.Generic;
using HeadMaster.Conf;
using HeadMaster.Data;

namespace HeadMaster.Event
{
    public class TrainEmployTrigger : CommonTrigger
    {
        public TrainEmployTrigger(SchoolInfo school, IEventManager manager)
            : base(school, manager)
        {
        }

        protected override void OnStart()
        {
            EventInfo e = _event_manager.AllocEvent();
            e._name = "TrainEmployStart";
            _event_manager.AppendEvent(e);
        }

        protected override void OnWork()
        {
            if(!_school_info.TeacherInfo.CanEmploy(EmployType.Train))
                return;
            int subject = RandomSubject();
            // The teacher level comes from this config entry rather than from a weighted draw, and
            // the wage follows that level.
            EmployTrain train = ConfManager.Instance.EmployTrains[_school_info.Level][subject];
            int count = ConfManager.Instance.Random(train.min_count, train.max_count + 1);
            int wage = ConfManager.Instance.TeacherLevels[train.level].wage;
            EventInfo e = _event_manager.AllocEvent();
            e._name = "TrainEmployWork";
            e._args["level"] = train.level;
            e._args["subject"] = subject;
            e._args["count"] = count;
            e._args["wage"] = wage;
            _event_manager.AppendEvent(e);
        }

        protected override void OnStop()
        {
            EventInfo e = _event_manager.AllocEvent();
            e._name = "TrainEmployStop";
            _event_manager.AppendEvent(e);
        }

        /// <summary>
        /// Uses the same weighting as the self-employ picker: subjects failing CheckTeacher weigh a
        /// hundred times their configured weight, and a draw past every weight returns id 1.
        /// </summary>
        private int RandomSubject()
        {
            int total_weight = 0;
            int w;
            List<TeachSubject> subjects = new List<TeachSubject>();
            Dictionary<int, int> weights = new Dictionary<int, int>();
            foreach(TeachSubject sub in ConfManager.Instance.TeachSubjects.Values)
            {
                subjects.Add(sub);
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
            return 1;
        }

        private int RandomBirth(int level)
        {
            return _school_info.TimeManager.CurrentYear - ConfManager.Instance.RandomTeacherAge(level);
        }
    }
}
