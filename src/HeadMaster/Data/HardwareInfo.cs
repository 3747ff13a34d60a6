/*
 * Keeps a school's facilities grouped first by kind id and then by a per-school build ident, and
 * derives figures from them using the configured kinds and levels: counts, area, upkeep, score,
 * capped prestige, capacities and effect bonuses. Build, upgrade and renew requests only set a
 * facility's state and a day count taken from its level's config. The daily tick lets every
 * facility count down; when any reports a change, it raises the refresh event and has the school
 * recompute prestige. The monthly tick warns about kinds whose capacity falls short of demand and
 * about aging facilities. Init either seeds the configured starting facilities or restores a
 * packed table, and Pack writes the ident counter with a flat list of facilities.
 */
using System.Collections;
using System.Collections.Generic;

using HeadMaster.Conf;

namespace HeadMaster.Data {
    public class HardwareInfo: CommonInfo {

        /// <summary>
        /// Last build ident handed out. It is pre-incremented for each new facility, so idents
        /// start at 1, and it is packed so a restored save keeps issuing fresh ones.
        /// </summary>
        private int _build_ident;
        /// <summary>
        /// Outer key is the kind id and inner key the facility ident. An inner dictionary is
        /// created with the first facility of a kind and stays, possibly empty, after that kind's
        /// facilities are destroyed.
        /// </summary>
        private Dictionary<int, Dictionary<int, HardwareData>> _hardware_dict;

        /// <summary>
        /// Returns the live dictionary itself, so changes made through it skip the prestige
        /// recalculation that DestroyHardware performs.
        /// </summary>
        public Dictionary<int, Dictionary<int, HardwareData>> HardwareDict {
            get { return _hardware_dict;}
        }
        public event RefreshEvent OnDataRefresh;
        public event PromptEvent OnHardwarePrompt;

        public HardwareInfo(SchoolInfo school) : base(school) {
            _build_ident = 0;
            _hardware_dict = new Dictionary<int, Dictionary<int, HardwareData>>();
        }
        /// <summary>
        /// 硬件总数
        /// </summary>
        public int GetTotalCount() {
            // Only facilities still in Build are left out; every other state, upgrading, renewing
            // and aging included, counts.
            int count = 0;
            foreach(Dictionary<int, HardwareData> value in _hardware_dict.Values) {
                foreach(HardwareData data in value.Values) {
                    if(data.State != HardwareState.Build) {
                        count += 1;
                    }
                }
            }
            return count;
        }
        /// <summary>
        /// 老化的硬件数量
        /// </summary>
        public int GetAgingCount() {
            int count = 0;
            foreach(Dictionary<int, HardwareData> value in _hardware_dict.Values) {
                foreach(HardwareData data in value.Values) {
                    if(data.State == HardwareState.Aging) {
                        count += 1;
                    }
                }
            }
            return count;
        }
        /// <summary>
        /// 获取区域内的硬件总占地（包含建造中的）
        /// </summary>
        public int GetUseArea() {
            int count = 0;
            // Each kind adds its configured area times its facility count with flag true, so
            // facilities under construction already take ground. For example, area 4 with 3
            // finished and 1 building gives 16.
            foreach(HardwareKind kind in ConfManager.Instance.HardwareKinds.Values) {
                count += kind.area * GetHardwareCount(kind.kind, true);
            }
            return count;
        }
        /// <summary>
        /// 设施保养总费用
        /// </summary>
        public int GetKeepFee() {
            int count = 0;
            // Each facility not in Build pays the keep_cost of the level held in its Level.
            foreach(Dictionary<int, HardwareData> value in _hardware_dict.Values) {
                foreach(HardwareData data in value.Values) {
                    if(data.State != HardwareState.Build) {
                        count += ConfManager.Instance.HardwareKinds[data.Kind].HardwareLevels[data.Level].keep_cost;
                    }
                }
            }
            return count;
        }
        /// <summary>
        /// 计算设施总评分，根据设施类型与等级、数量决定
        /// </summary>
        public int CalcScore() {
            int count = 0;
            // For each configured level of each kind, the level's score is multiplied by the
            // number of non-Build facilities at that level. Facilities whose kind or level is not
            // in config add nothing.
            foreach(HardwareKind kind in ConfManager.Instance.HardwareKinds.Values) {
                foreach(KeyValuePair<int, HardwareLevel> kv in kind.HardwareLevels) {
                    count += GetHardwareCount(kind.kind, kv.Key) * kv.Value.score;
                }
            }
            return count;
        }
        /// <summary>
        /// 计算设施总名望，根据设施类型与等级、数量决定
        /// </summary>
        public int CalcPrestige() {
            int count = 0;
            // radio.max caps the summed prestige. For example, 3 facilities worth 40 each give
            // 120, which a max of 100 cuts to 100.
            PrestigeRadio radio = ConfManager.Instance.PrestigeRadio2s[(int)PrestigeType.Hardware];
            foreach(HardwareKind kind in ConfManager.Instance.HardwareKinds.Values) {
                foreach(KeyValuePair<int, HardwareLevel> kv in kind.HardwareLevels) {
                    count += GetHardwareCount(kind.kind, kv.Key) * kv.Value.prestige;
                }
            }
            if(count > radio.max) {
                count = radio.max;
            }
            return count;
        }
        /// <summary>
        /// 获取指定ID的效果加成值（区域内的总值）
        /// </summary>
        public float GetEffect(int id) {
            // Each kind's bonus is weighted by the share of the population its facilities can
            // serve, filling from the best-listed level down.
            float effect = 0;
            HardwareLevel level;
            int rest = 0, cap = 0, total = 0;

            // 计算学生容纳量
            if(id == (int)EffectType.TeachGrow0R) {
                total = _school_info.TeacherInfo.TotalCount;
            } else {
                total = _school_info.StudentInfo.TotalCount1;
            }
            // For each kind, the population is served starting from the last entry of kind.Levels
            // and moving backward. Each level covers capacity times its non-Build count and adds
            // its effect in proportion to the share it covers. For example, with total 100,
            // capacity 40, one facility at the last level and two at the one before, the result is
            // 40/100 of the last level's effect plus 60/100 of the next. Any share left when the
            // levels run out adds nothing.
            foreach(HardwareKind kind in ConfManager.Instance.HardwareKinds.Values) {
                rest = total;
                for(int i = kind.Levels.Count-1; i >=0; i--) {
                    level = kind.HardwareLevels[kind.Levels[i]];
                    // rest only ever drops by a cap smaller than itself, so it is 0 here only when
                    // total is 0. In that case, as for a kind with no capacity, the last listed
                    // level adds its full effect once.
                    if(kind.capacity <= 0 || rest == 0) {
                        // 容量为0或容量不符时，直接走一次
                        effect += level.GetEffect(id);
                        break;
                    }
                    cap = kind.capacity * GetHardwareCount(level.kind, level.level);
                    if(cap >= rest) {
                        effect += level.GetEffect(id) * rest / total;
                        break;
                    } else {
                        // Division comes after multiplication, so a total of 0 never reaches this
                        // line because rest would already be 0.
                        effect += level.GetEffect(id) * cap / total;
                        rest -= cap;
                    }
                }
            }
            return effect;
        }
        /// <summary>
        /// 是否有老化硬件
        /// </summary>
        public bool HaveAging() {
            foreach(Dictionary<int, HardwareData> value in _hardware_dict.Values) {
                foreach(HardwareData data in value.Values) {
                    if(data.State == HardwareState.Aging) {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// 是否有指定类型的老化硬件
        /// </summary>
        public bool HaveAging(int kind) {
            // A kind that has never been built has no entry and so no aging facility.
            if (!_hardware_dict.ContainsKey(kind)) {
                return false;
            }
            foreach(HardwareData data in _hardware_dict[kind].Values) {
                if(data.State == HardwareState.Aging) {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 计算有效的学生容纳量
        /// </summary>
        public int StudentCapacity() {
            // Each required kind with non-negative capacity, other than the teacher kind, offers
            // capacity times all its facilities, including those under construction. The smallest
            // of these offers is returned, so the scarcest kind sets the limit; for example,
            // offers of 120 and 80 give 80. The result is -1 when no kind qualifies.
            int cap = 0, min = -1;
            int teacher = ConfManager.Instance.SchoolParams["TeacherHardware"];
            foreach(HardwareKind kind in ConfManager.Instance.HardwareKinds.Values) {
                // Kinds with must of 0 or negative capacity take no part in the minimum.
                if(kind.must == 0 || kind.capacity < 0 || kind.kind == teacher) {
                    continue;
                }
                cap = 0;
                foreach(HardwareLevel level in kind.HardwareLevels.Values) {
                    cap += kind.capacity * GetHardwareCount(kind.kind, level.level, true);
                }
                if(min < 0 || min > cap) {
                    min = cap;
                }
            }
            return min;
        }
        /// <summary>
        /// 计算有效的老师容纳量
        /// </summary>
        public int TeacherCapacity() {
            // Same rule as StudentCapacity, restricted to the kind named by SchoolParams
            // TeacherHardware. The result is -1 when that kind is not required or has negative
            // capacity.
            int cap = 0, min = -1;
            int teacher = ConfManager.Instance.SchoolParams["TeacherHardware"];
            foreach(HardwareKind kind in ConfManager.Instance.HardwareKinds.Values) {
                if(kind.must == 0 || kind.capacity < 0 || kind.kind != teacher) {
                    continue;
                }
                cap = 0;
                foreach(HardwareLevel level in kind.HardwareLevels.Values) {
                    cap += kind.capacity * GetHardwareCount(kind.kind, level.level, true);
                }
                if(min < 0 || min > cap) {
                    min = cap;
                }
            }
            return min;
        }
        /// <summary>
        /// 获取指定状态的硬件数量
        /// </summary>
        public int GetHardwareCount(int kind, int level, HardwareState state) {
            // Both level and state must match, so facilities under construction are counted here
            // only when state is Build.
            if(!_hardware_dict.ContainsKey(kind)) {
                return 0;
            }
            int count = 0;
            foreach(HardwareData data in _hardware_dict[kind].Values) {
                if(level == data.Level && state == data.State) {
                    count += 1;
                }
            }
            return count;
        }
        /// <summary>
        /// 获取指定的硬件数量
        /// </summary>
        public int GetHardwareCount(int kind, int level, bool flag = false) {
            // flag true also counts facilities under construction; by default only those past
            // Build count.
            if(!_hardware_dict.ContainsKey(kind)) {
                return 0;
            }
            int count = 0;
            foreach(HardwareData data in _hardware_dict[kind].Values) {
                if(level == data.Level) {
                    if(flag || data.State != HardwareState.Build) {
                        count += 1;
                    }
                }
            }
            return count;
        }
        /// <summary>
        /// 获取指定的硬件数量
        /// </summary>
        public int GetHardwareCount(int kind, bool flag = false) {
            // Same count as above, across every level of the kind.
            if(!_hardware_dict.ContainsKey(kind)) {
                return 0;
            }
            int count = 0;
            foreach(HardwareData data in _hardware_dict[kind].Values) {
                if(flag || data.State != HardwareState.Build) {
                    count += 1;
                }
            }
            return count;
        }
        /// <summary>
        /// 获取硬件信息
        /// </summary>
        public HardwareData GetHardware(int kind, int ident) {
            // Null when either the kind or the ident is unknown.
            if(!_hardware_dict.ContainsKey(kind)) {
                return null;
            }
            if(!_hardware_dict[kind].ContainsKey(ident)) {
                return null;
            }
            return _hardware_dict[kind][ident];
        }
        /// <summary>
        /// 建造硬件
        /// </summary>
        public bool BuildHardware(int kind, int level) {
            if(!_hardware_dict.ContainsKey(kind)) {
                _hardware_dict[kind] = new Dictionary<int, HardwareData>();
            }
            // The pre-increment gives the next ident. The facility starts in Build with its
            // level's build_day, so it counts towards area and capacity at once, but towards
            // totals, upkeep, score and effects only after it leaves Build. The method always
            // returns true and checks neither cost nor area.
            HardwareData data = new HardwareData(_school_info, ++_build_ident, kind, level, HardwareState.Build, 
                ConfManager.Instance.HardwareKinds[kind].HardwareLevels[level].build_day);
            _hardware_dict[kind][data.Ident] = data;
            return true;
        }
        /// <summary>
        /// 拆除硬件
        /// </summary>
        public bool DestroyHardware(int kind, int ident) {
            if(!_hardware_dict.ContainsKey(kind)) {
                return false;
            }
            // Prestige is recalculated only when something was actually removed.
            bool flag = _hardware_dict[kind].Remove(ident);
            if(flag) {
                _school_info.CalcPrestige();
            }
            return flag;
        }
        /// <summary>
        /// 升级硬件
        /// </summary>
        public bool UpgradeHardware(int kind, int ident) {
            if(!_hardware_dict.ContainsKey(kind)) {
                return false;
            }
            if(!_hardware_dict[kind].ContainsKey(ident)) {
                return false;
            }
            HardwareData data = _hardware_dict[kind][ident];
            // Only Normal facilities may start upgrading. The countdown is the upgrade_day of the
            // current level, and Level itself is not changed here.
            if(data.State != HardwareState.Normal) {
                return false;
            }
            data.State = HardwareState.Upgrade;
            data.Days = ConfManager.Instance.HardwareKinds[kind].HardwareLevels[data.Level].upgrade_day;
            return true;
        }
        /// <summary>
        /// 升级指定等级的硬件
        /// </summary>
        public bool UpgradeHardwares(int kind, int level, int count) {
            if(!_hardware_dict.ContainsKey(kind)) {
                return false;
            }
            // Days are read once from the given level, which is also the level of every facility
            // switched below.
            int days = ConfManager.Instance.HardwareKinds[kind].HardwareLevels[level].upgrade_day;
            foreach(HardwareData data in _hardware_dict[kind].Values) {
                // Switching stops after count facilities, but the method returns true even when
                // fewer, or none, matched.
                if(count > 0 && level == data.Level && data.State == HardwareState.Normal) {
                    data.State = HardwareState.Upgrade;
                    data.Days = days;
                    count--;
                }
            }
            return true;
        }
        /// <summary>
        /// 更新硬件（消除老化）
        /// </summary>
        public bool RenewHardware(int kind, int ident) {
            if(!_hardware_dict.ContainsKey(kind)) {
                return false;
            }
            if(!_hardware_dict[kind].ContainsKey(ident)) {
                return false;
            }
            HardwareData data = _hardware_dict[kind][ident];
            // Only Aging facilities can be renewed, with the renew_day of their current level as
            // the countdown.
            if(data.State != HardwareState.Aging) {
                return false;
            }
            data.State = HardwareState.Renew;
            data.Days = ConfManager.Instance.HardwareKinds[kind].HardwareLevels[data.Level].renew_day;
            return true;
        }

        /// <summary>
        /// 刷新日计时
        /// </summary>
        protected override void Dayhandle() {
            // RefreshDay is called on every facility without stopping at the first change, so all
            // countdowns advance on the same day.
            bool flag = false;
            foreach(Dictionary<int, HardwareData> value in _hardware_dict.Values) {
                foreach(HardwareData data in value.Values) {
                    if(data.RefreshDay()) {
                        flag = true;
                    }
                }
            }
            if(flag) {
                // 有建筑完成时，刷新名望，因为只有完工的才有效果
                DoRefreshEvent(OnDataRefresh);
                _school_info.CalcPrestige();
            }
        }
        /// <summary>
        /// 刷新月计时
        /// </summary>
        protected override void MonthHandle() {
            // Capacity per kind includes facilities under construction. The teacher kind is
            // compared with the teacher count and every other kind with StudentInfo.ExpectCount,
            // giving one warning per short kind.
            int total = 0;
            int student_need = _school_info.StudentInfo.ExpectCount;
            int teacher_need = _school_info.TeacherInfo.TotalCount;
            int teacher = ConfManager.Instance.SchoolParams["TeacherHardware"];
            foreach(HardwareKind kind in ConfManager.Instance.HardwareKinds.Values) {
                if(kind.must == 0 || kind.capacity < 0) {
                    continue;
                }
                total = 0;
                foreach(HardwareLevel level in kind.HardwareLevels.Values) {
                    total += kind.capacity * GetHardwareCount(kind.kind, level.level, true);
                }
                if(kind.kind == teacher && total < teacher_need) {
                    DoPromptEvent(OnHardwarePrompt, string.Format(ConfManager.Instance.PromptKeys["HardwareWarn1"], kind.name));
                } else if(kind.kind != teacher && total < student_need) {
                    DoPromptEvent(OnHardwarePrompt, string.Format(ConfManager.Instance.PromptKeys["HardwareWarn1"], kind.name));
                }
            }

            // 存在老化硬件
            foreach(KeyValuePair<int, Dictionary<int, HardwareData>> kv in _hardware_dict) {
                foreach(HardwareData data in kv.Value.Values) {
                    if(data.State == HardwareState.Aging) {
                        DoPromptEvent(OnHardwarePrompt, string.Format(ConfManager.Instance.PromptKeys["HardwareWarn2"]));
                        return;
                    }
                }
            }
        }
        /// <summary>
        /// 重置数据
        /// </summary>
        private void Reset() {
            // Clearing the counter restarts ident numbering at 1.
            _build_ident = 0;
            _hardware_dict.Clear();
        }
        /// <summary>
        /// 初始化
        /// </summary>
        public override void Init() {
            Reset();
            HardwareData data;
            // Starting facilities use the HardwareData constructor without state or days and take
            // idents in config order.
            foreach(HardwareInit value in ConfManager.Instance.HardwareInits) {
                for(int i = 0; i < value.count; i++) {
                    data = new HardwareData(_school_info, ++_build_ident, value.kind, value.level);
                    if(!_hardware_dict.ContainsKey(data.Kind)) {
                        _hardware_dict[data.Kind] = new Dictionary<int, HardwareData>();
                    }
                    _hardware_dict[data.Kind][data.Ident] = data;
                }
            }
        }
        /// <summary>
        /// 初始化
        /// </summary>
        public override void Init(Hashtable table) {
            Reset();
            if(table == null) {
                return;
            }
            // Without "ident", the counter stays at the 0 set by Reset.
            _build_ident = table.ContainsKey("ident") ? int.Parse(table["ident"].ToString()) : _build_ident;
            if(table.ContainsKey("hardware")) {
                HardwareData data;
                // Each entry is rebuilt by HardwareData.Init and filed under its own Kind and
                // Ident; a later entry with the same pair replaces an earlier one.
                foreach(object t in table["hardware"] as ArrayList) {
                    data = new HardwareData(_school_info);
                    data.Init(t as Hashtable);
                    if(!_hardware_dict.ContainsKey(data.Kind)) {
                        _hardware_dict[data.Kind] = new Dictionary<int, HardwareData>();
                    }
                    _hardware_dict[data.Kind][data.Ident] = data;
                }
            }
        }
        /// <summary>
        /// 打包
        /// </summary>
        public override Hashtable Pack() {
            // Facilities are written as one flat list; Init(Hashtable) rebuilds the kind grouping
            // from each entry's Kind.
            ArrayList array = new ArrayList();
            Hashtable table = new Hashtable();
            table["ident"] = _build_ident;
            foreach(Dictionary<int, HardwareData> value in _hardware_dict.Values) {
                foreach(HardwareData data in value.Values) {
                    array.Add(data.Pack());
                }
            }
            table["hardware"] = array;
            return table;
        }
    }
}
