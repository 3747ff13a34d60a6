/*
 * Sums retiring teachers over all configured teacher levels. If any are retiring, it first queues
 * a TeacherRetire event with the total. It then walks the levels again and queues a TeacherRecom
 * event for each level that has retirees and whose recom_level exists in config. That event
 * carries the level, its count and a per-subject dictionary encoded by HashCodeTool.
 */
using System.Collections.Generic;
using HeadMaster.Base;
using HeadMaster.Conf;
using HeadMaster.Data;

namespace HeadMaster.Event
{
    /// <summary>
    /// 教师退休触发器
    /// 有人退休时先发 TeacherRetire（总人数），再为每个有退休者的等级发 TeacherRecom（按科目的人数）
    /// </summary>
    public class TeacherRetireTrigger : CommonTrigger
    {
        public TeacherRetireTrigger(SchoolInfo school, IEventManager manager) : base(school, manager)
        {
        }

        protected override void OnWork()
        {
            EventInfo e;
            Dictionary<int, int> subs;
            int total = 0;
            // This first pass only totals the counts, so the summary event can be queued ahead of
            // the per-level ones. A total of zero or less returns before anything is queued.
            foreach (int level in ConfManager.Instance.TeacherLevels.Keys)
            {
                total += _school_info.TeacherInfo.RetireLCount(level);
            }
            if (total <= 0)
                return;
            e = _event_manager.AllocEvent();
            e._name = "TeacherRetire";
            e._args["count"] = total;
            _event_manager.AppendEvent(e);
            foreach (TeacherLevel tlevel in ConfManager.Instance.TeacherLevels.Values)
            {
                // This overload also fills subs with the per-subject counts that are encoded
                // below.
                int count = _school_info.TeacherInfo.RetireLCount(tlevel.level, out subs);
                // 没有推荐等级的不推荐
                if (count <= 0 || !ConfManager.Instance.TeacherLevels.ContainsKey(tlevel.recom_level))
                    continue;
                e = _event_manager.AllocEvent();
                e._name = "TeacherRecom";
                e._args["level"] = tlevel.level;
                e._args["count"] = count;
                // The dictionary is passed through HashCodeTool.Encode rather than stored
                // directly.
                e._args["info"] = HashCodeTool.Encode(subs);
                _event_manager.AppendEvent(e);
            }
        }

        protected override bool OnCheck()
        {
            return true;
        }
    }
}
