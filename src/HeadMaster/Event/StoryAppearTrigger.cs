/*
 * Once StudentInfo allows a story, groups all configured stories by skill and tries the skills in
 * random order. It stops at the first skill that produces a story and queues a single StoryAppear
 * event carrying that story's id. If every skill fails, nothing is queued.
 */
using System.Collections.Generic;
using HeadMaster.Conf;
using HeadMaster.Data;

namespace HeadMaster.Event
{
    /// <summary>
    /// 学生故事触发器：冷却结束后按技能分组尝试生成故事，每次最多一个
    /// </summary>
    public class StoryAppearTrigger : CommonTrigger
    {
        public StoryAppearTrigger(SchoolInfo school, IEventManager manager) : base(school, manager)
        {
        }

        protected override void OnWork()
        {
            if (!_school_info.StudentInfo.CanStory())
                return;
            // The grouping is rebuilt from config on every pass. Each skill's list keeps the order
            // in which the config is enumerated.
            Dictionary<int, List<StudentStory>> skills = new Dictionary<int, List<StudentStory>>();
            foreach (StudentStory conf in ConfManager.Instance.StudentStorys.Values)
            {
                if (!skills.ContainsKey(conf.skill))
                    skills[conf.skill] = new List<StudentStory>();
                skills[conf.skill].Add(conf);
            }
            // 技能按随机顺序尝试
            List<int> keys = new List<int>(skills.Keys);
            while (keys.Count > 0)
            {
                // The random draw is used as an index into keys. Removing the chosen key makes
                // this a draw without replacement, so each skill is tried at most once per pass.
                int skill = keys[ConfManager.Instance.Random(0, keys.Count)];
                keys.Remove(skill);
                int id = _school_info.StudentInfo.GenerateStory(skill, skills[skill]);
                // A negative id means this skill produced no story, and the loop moves on to the
                // remaining skills.
                if (id < 0)
                    continue;
                EventInfo e = _event_manager.AllocEvent();
                e._name = "StoryAppear";
                e._args["id"] = id;
                _event_manager.AppendEvent(e);
                // Returning here caps the pass at one story.
                return;
            }
        }

        protected override bool OnCheck()
        {
            return true;
        }
    }
}
