/*
 * Drives a school term. OnStart and OnStop each queue one event whose name the subclass supplies.
 * Each OnWork pass scans every grade in Normal exam state and every student level, collecting
 * promotions and demotions from study points. Collected entries leave in at most one StudyUpWork
 * and one StudyDownWork event, each carrying an ArrayList of hashtables. FirstTeachTrigger and
 * SecondTeachTrigger differ only in the start and stop names.
 */
using System;
using System.Collections;
using HeadMaster.Conf;
using HeadMaster.Data;

namespace HeadMaster.Event
{
    /// <summary>
    /// 学期触发器基类
    /// 开始、结束各发一个事件；学期中每天检查各年级各层次的学习点，
    /// 达到 up_limit 的升级、低于 down_limit（负数）的降级
    /// </summary>
    public class TeachTrigger : CommonTrigger
    {
        /// <summary>
        /// Event names for the term's start and stop, fixed by the subclass constructor.
        /// </summary>
        private string _start_name;
        private string _stop_name;

        public TeachTrigger(SchoolInfo school, IEventManager manager, string start_name, string stop_name) : base(school, manager)
        {
            _start_name = start_name;
            _stop_name = stop_name;
        }

        protected override void OnStart()
        {
            EventInfo e = _event_manager.AllocEvent();
            e._name = _start_name;
            _event_manager.AppendEvent(e);
        }

        protected override void OnWork()
        {
            ArrayList ups = new ArrayList();
            ArrayList downs = new ArrayList();
            foreach (int grade in ConfManager.Instance.StudentGrades.Keys)
            {
                GradeInfo info = _school_info.StudentInfo.GetGradeInfo(grade);
                // Skips grades with no info and grades whose exam state is not Normal.
                if (info == null || info.HTestData.State != HTestState.Normal)
                    continue;
                foreach (StudentLevel slevel in ConfManager.Instance.StudentLevels.Values)
                {
                    // Promotion is tested first, and demotion only when promotion does not apply.
                    // Since down_limit is negative, -250 points with down_limit -100 give (int)2.5
                    // = 2 demotions.
                    float point = info.GetTotalStudy(slevel.level);
                    // 每升（降）一人消耗一份 up_limit（down_limit），例如 250 点、up_limit 100 升 2 人
                    if (slevel.up_next >= 0 && slevel.up_limit > 0 && point >= slevel.up_limit)
                        Collect(ups, info, grade, slevel.level, (int)(point / slevel.up_limit));
                    else if (slevel.down_next >= 0 && slevel.down_limit < 0 && point <= slevel.down_limit)
                        Collect(downs, info, grade, slevel.level, (int)(point / slevel.down_limit));
                }
            }
            // Up entries are queued before down entries. An empty list queues nothing.
            Raise("StudyUpWork", ups);
            Raise("StudyDownWork", downs);
        }

        protected override void OnStop()
        {
            EventInfo e = _event_manager.AllocEvent();
            e._name = _stop_name;
            _event_manager.AppendEvent(e);
        }

        /// <summary>
        /// 把 count 名学生按技能拆分成 {grade, level, skill, count} 项
        /// </summary>
        private void Collect(ArrayList list, GradeInfo info, int grade, int level, int count)
        {
            // Fills count greedily in StudentSkill enum order. For example, count 3 with skill
            // counts 2, 0, 5 gives 2 to the first skill, skips the second and gives 1 to the
            // third. Once count reaches zero, every later skill gets n = 0 and is skipped. If the
            // level holds fewer students than count, the shortfall is dropped.
            foreach (StudentSkill skill in Enum.GetValues(typeof(StudentSkill)))
            {
                int n = Math.Min(count, info.GetLevelSkill(level, skill));
                if (n <= 0)
                    continue;
                Hashtable item = new Hashtable();
                item["grade"] = grade;
                item["level"] = level;
                item["skill"] = (int)skill;
                item["count"] = n;
                list.Add(item);
                count -= n;
            }
        }

        private void Raise(string name, ArrayList list)
        {
            // Skipping empty lists means a pass with no changes leaves the queue untouched.
            if (list.Count == 0)
                return;
            EventInfo e = _event_manager.AllocEvent();
            e._name = name;
            // The ArrayList reference itself is stored in the event arguments.
            e._args["info"] = list;
            _event_manager.AppendEvent(e);
        }
    }

    /// <summary>
    /// 上学期（新学年）触发器
    /// </summary>
    public class FirstTeachTrigger : TeachTrigger
    {
        public FirstTeachTrigger(SchoolInfo school, IEventManager manager) : base(school, manager, "FirstTeachStart", "FirstTeachStop")
        {
        }
    }

    /// <summary>
    /// 下学期触发器
    /// </summary>
    public class SecondTeachTrigger : TeachTrigger
    {
        public SecondTeachTrigger(SchoolInfo school, IEventManager manager) : base(school, manager, "SecondTeachStart", "SecondTeachStop")
        {
        }
    }
}
