/*
 * For each configured grade, rolls whether a transfer happens and picks a reason; IsOut then
 * decides the direction from the school's current state. It samples the levels of the students
 * involved, prices them and queues one in or out event for each affected grade. The subclass fixes
 * the event names and the second-term flag, which changes the class number looked up and adds a
 * charge argument. Level sampling is weighted by current headcount; outgoing draws remove students
 * from the pool, incoming draws do not.
 */
using System.Collections.Generic;
using HeadMaster.Base;
using HeadMaster.Conf;
using HeadMaster.Data;

namespace HeadMaster.Event
{
    /// <summary>
    /// 转学触发器基类
    /// 每个有学生的班级按 TransferRate% 的概率发生一次转学；原因从 EnrollTranss 中随机，
    /// 学校在该原因上不达标则转出，否则转入。人数 1 到班级人数的 TransferMax%+1，
    /// 层次按班级现有的层次比例抽取
    /// </summary>
    public class TransferTrigger : CommonTrigger
    {
        /// <summary>
        /// Event names for the incoming and outgoing directions, supplied by the subclass.
        /// </summary>
        private string _in_name;
        private string _out_name;
        // 下学期转学：班级号不偏移，另计半年学费
        private bool _second;

        public TransferTrigger(SchoolInfo school, IEventManager manager, string in_name, string out_name, bool second) : base(school, manager)
        {
            _in_name = in_name;
            _out_name = out_name;
            _second = second;
        }

        protected override void OnWork()
        {
            ConfManager conf = ConfManager.Instance;
            // Reasons are the keys of EnrollTranss, cast to TransferType in IsOut. An empty table
            // skips every grade.
            List<int> reasons = new List<int>(conf.EnrollTranss.Keys);
            foreach (int key in conf.StudentGrades.Keys)
            {
                // 上学期转学在升年级之前，班级号比年级小一
                int grade = _second ? key : key - 1;
                GradeInfo info = _school_info.StudentInfo.GetGradeInfo(grade);
                if (info == null || info.TotalCount <= 0 || reasons.Count == 0)
                    continue;
                // A draw at or above TransferRate skips this grade, so the rate is compared
                // against a 0–100 roll.
                if (conf.Random(0, 100) >= conf.SchoolParams["TransferRate"])
                    continue;
                int reason = reasons[conf.Random(0, reasons.Count)];
                bool out_flag = IsOut((TransferType)reason);
                // For example, 40 students with TransferMax 10 give 40*10/100 + 2 = 6 as the upper
                // argument. Integer division truncates before the +2 is added.
                int count = conf.Random(1, info.TotalCount * conf.SchoolParams["TransferMax"] / 100 + 2);
                // Only outgoing counts are capped at the class size; incoming counts may exceed
                // it.
                if (out_flag && count > info.TotalCount)
                    count = info.TotalCount;

                // 层次抽取，转出不放回；转出的处理只移走没有特长的学生，所以只从他们里抽
                Dictionary<int, int> pool = new Dictionary<int, int>();
                Dictionary<int, int> info_dict = new Dictionary<int, int>();
                int total = 0, n, r, pick;
                foreach (int level in conf.StudentLevels.Keys)
                {
                    n = out_flag ? info.GetLevelSkill(level, StudentSkill.None) : info.GetLevelCount(level);
                    if (n > 0)
                    {
                        pool[level] = n;
                        total += n;
                    }
                }
                // With no eligible students the grade queues no event, even though the roll
                // passed.
                if (total == 0)
                    continue;
                // The pre-decrement runs the body count times, or fewer if an outgoing pool
                // empties first.
                while ((--count) >= 0 && total > 0)
                {
                    // Walks the pool, subtracting each level's size until r falls inside one. With
                    // pool {1:3, 2:5} and r = 4, level 1 is passed (r becomes 1) and level 2 is
                    // picked.
                    r = conf.Random(0, total);
                    pick = -1;
                    foreach (KeyValuePair<int, int> kv in pool)
                    {
                        if (r < kv.Value)
                        {
                            pick = kv.Key;
                            break;
                        }
                        r -= kv.Value;
                    }
                    info_dict[pick] = info_dict.ContainsKey(pick) ? info_dict[pick] + 1 : 1;
                    if (out_flag)
                    {
                        // Taking the pick out of the pool keeps outgoing draws within the students
                        // actually present at each level.
                        pool[pick]--;
                        total--;
                    }
                }

                // fees adds choose_fees for each student by level. charge divides by 200 to halve
                // a percentage ratio: 3 students, EnrollCharge 1000 and ratio 100 give
                // 3*1000*100/200 = 1500. The long cast keeps the product from overflowing int
                // before the division.
                int fees = 0, charge = 0, sum = 0;
                SchoolLevel school_cfg = conf.SchoolLevels[_school_info.Level];
                foreach (KeyValuePair<int, int> kv in info_dict)
                {
                    sum += kv.Value;
                    fees += school_cfg.choose_fees[kv.Key] * kv.Value;
                    // 下学期的学费为全年的一半
                    charge += (int)((long)kv.Value * _school_info.EnrollInfo.EnrollCharge * school_cfg.charge_ratios[kv.Key] / 200);
                }

                EventInfo e = _event_manager.AllocEvent();
                e._name = out_flag ? _out_name : _in_name;
                e._args["grade"] = grade;
                e._args["count"] = sum;
                e._args["reason"] = reason;
                e._args["info"] = HashCodeTool.Encode(info_dict);
                // fees is attached only to incoming events. charge is attached only in the
                // second-term variant, in either direction.
                if (!out_flag)
                    e._args["fees"] = fees;
                if (_second)
                    e._args["charge"] = charge;
                _event_manager.AppendEvent(e);
            }
        }

        /// <summary>
        /// 校舍容量不足、学费高于最低档、没有声望时转出；因学校层次而来的总是转入
        /// </summary>
        private bool IsOut(TransferType type)
        {
            // Hardware compares building capacity with TotalCount1, and Repute treats zero or
            // below as failing.
            switch (type)
            {
                case TransferType.Hardware:
                    return _school_info.HardwareInfo.StudentCapacity() < _school_info.StudentInfo.TotalCount1;
                case TransferType.Charge:
                    // Returns true as soon as any tier is cheaper than the current charge, so only
                    // charging at or below every tier keeps students. An empty tier list returns
                    // false.
                    foreach (EnrollCharge c in ConfManager.Instance.EnrollCharges[_school_info.Level])
                    {
                        if (c.charge < _school_info.EnrollInfo.EnrollCharge)
                            return true;
                    }
                    return false;
                case TransferType.Repute:
                    return _school_info.Repute <= 0;
            }
            // Any other TransferType falls through to false, which makes the transfer incoming.
            return false;
        }

        protected override bool OnCheck()
        {
            return true;
        }
    }

    /// <summary>
    /// 上学期（暑期）转学：FirstTransferIn / FirstTransferOut
    /// </summary>
    public class FirstTransferTrigger : TransferTrigger
    {
        public FirstTransferTrigger(SchoolInfo school, IEventManager manager) : base(school, manager, "FirstTransferIn", "FirstTransferOut", false)
        {
        }
    }

    /// <summary>
    /// 下学期（寒假）转学：SecondTransferIn / SecondTransferOut，另带半年学费 charge
    /// </summary>
    public class SecondTransferTrigger : TransferTrigger
    {
        public SecondTransferTrigger(SchoolInfo school, IEventManager manager) : base(school, manager, "SecondTransferIn", "SecondTransferOut", true)
        {
        }
    }
}
