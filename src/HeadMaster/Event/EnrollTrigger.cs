/*
 * Drives enrollment by appending events to the shared event manager. OnStart and OnStop each
 * append a bare marker event. OnWork draws a batch size from the plan and caps it at the seats
 * left. It then picks each new student's level from a weight table that GetRandom chooses from the
 * current charge and ratio. The per-level tally, the summed fees and the count go out together in
 * one EnrollWork event.
 */
using UnityEngine;
using System.Collections.Generic;
using HeadMaster.Conf;
using HeadMaster.Data;
using HeadMaster.Base;

namespace HeadMaster.Event
{
    /// <summary>
    /// 招生事件触发
    /// </summary>
    public class EnrollTrigger : CommonTrigger
    {
        public EnrollTrigger(SchoolInfo school, IEventManager manager)
            : base(school, manager)
        {
        }

        protected override void OnStart()
        {
            EventInfo e = _event_manager.AllocEvent();
            e._name = "EnrollStart";
            _event_manager.AppendEvent(e);
        }

        protected override void OnWork()
        {
            EnrollInfo enroll = _school_info.EnrollInfo;
            //首先，招生数为零，跳过
            if(!enroll.EnrollFlag || !enroll.EnrollState || enroll.PlanCount <= enroll.EnrollCount)
                return;
            // A null table means no random entry exists for the chosen charge, so no students are
            // drawn this round.
            EnrollRandom rt = GetRandom();
            if(rt == null)
                return;
            // With PlanCount 300 the bounds passed are 20 and 60. Integer division makes both
            // bounds 0 when PlanCount is under 15.
            int count = ConfManager.Instance.Random(enroll.PlanCount / 15, enroll.PlanCount / 5);
            // The batch is cut to the remaining seats when it would overshoot, and on the last
            // allowed round it takes all of them. For example, PlanCount 300 with EnrollCount 280
            // gives 20.
            if(count + enroll.EnrollCount > enroll.PlanCount || enroll.EnrollTimes >= ConfManager.Instance.SchoolParams["EnrollCount"] - 1)
                count = enroll.PlanCount - enroll.EnrollCount;
            if(count <= 0)
                return;
            int total_fees = 0, total_count = 0, cfg_id;
            Dictionary<int, int> info_dict = new Dictionary<int, int>();
            SchoolLevel school_cfg = ConfManager.Instance.SchoolLevels[enroll.SchoolLevel];
            while((--count) >= 0)
            {
                // Weighted pick: with weights 3, 5 and 2, a draw of 6 fails the first slot, drops
                // to 3 and lands in the second, so levels[1] is used. A draw that passes every
                // slot records nothing, so total_count can end below the batch size.
                cfg_id = ConfManager.Instance.Random(0, rt.total_weight);
                for(int i = 0;i < rt.weights.Count;++ i)
                {
                    if(cfg_id < rt.weights[i])
                    {
                        cfg_id = rt.levels[i];
                        if(info_dict.ContainsKey(cfg_id))
                            info_dict[cfg_id]++;
                        else info_dict[cfg_id] = 1;
                        total_fees += school_cfg.choose_fees[cfg_id];
                        total_count++;
                        break;
                    }
                    cfg_id -= rt.weights[i];
                }
            }
            EventInfo e = _event_manager.AllocEvent();
            e._name = "EnrollWork";
            e._args["fees"] = total_fees;
            // info_dict maps each level id to the number of students drawn at that level.
            e._args["info"] = HashCodeTool.Encode(info_dict);
            e._args["count"] = total_count;
            _event_manager.AppendEvent(e);
        }

        protected override void OnStop()
        {
            EventInfo e = _event_manager.AllocEvent();
            e._name = "EnrollStop";
            _event_manager.AppendEvent(e);
        }

        /// <summary>
        /// Takes the charge entry whose charge equals the school's setting, or the first entry for
        /// that level if none matches. Within it, takes the table whose ratio range contains
        /// EnrollRatio, or the first table. Returns null only when that table list is empty.
        /// </summary>
        protected EnrollRandom GetRandom()
        {
            EnrollCharge cfg = null;
            EnrollInfo info = _school_info.EnrollInfo;
            foreach(EnrollCharge charge in ConfManager.Instance.EnrollCharges[info.SchoolLevel])
            {
                if(cfg == null)
                    cfg = charge;
                if(charge.charge == info.EnrollCharge)
                {
                    cfg = charge;
                    break;
                }
            }

            EnrollRandom re = null;
            foreach(EnrollRandom random in ConfManager.Instance.EnrollRandoms[cfg.id])
            {
                if(re == null)
                    re = random;
                if(random.down_ratio <= info.EnrollRatio && random.up_ratio >= info.EnrollRatio)
                {
                    re = random;
                    break;
                }
            }
            return re;
        }
    }
}
