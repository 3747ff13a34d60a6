/*
 * Tracks one facility's state, level and countdown, and advances them once per game day.
 * RefreshDay reads the current year through the owning school and the facility's level entry in
 * ConfManager, so Kind and Level must index existing configuration entries before it runs.
 * Init(table) and Pack use the same six keys, so a packed table restores the same facility. Keys
 * missing from a table leave the current field values in place.
 */
using System.Collections;
using HeadMaster.Conf;

namespace HeadMaster.Data {
    /// <summary>
    /// One facility. Days counts down a Build, Upgrade or Renew; a Normal facility turns Aging
    /// keep_year years after it was finished or renewed.
    /// </summary>
    public class HardwareData: CommonInfo {

        private int _ident;
        private int _kind;
        private int _level;
        private HardwareState _state;
        private int _days;
        // 完工或翻新的年份
        private int _year;

        /// <summary>
        /// Kind 0, level 0, Normal state and no countdown.
        /// </summary>
        public HardwareData(SchoolInfo school) : this(school, 0, 0, 0) { }

        public HardwareData(SchoolInfo school, int ident, int kind, int level) : this(school, ident, kind, level, HardwareState.Normal, 0) { }

        public HardwareData(SchoolInfo school, int ident, int kind, int level, HardwareState state, int days) : base(school) {
            _ident = ident;
            _kind = kind;
            _level = level;
            _state = state;
            _days = days;
            // Every constructor stamps the current year as the finish year, so a table loaded
            // without a "year" key ages as if the facility was finished in the year it was loaded.
            _year = school.TimeManager.CurrentYear;
        }

        public int Ident { get { return _ident; } }
        public int Kind { get { return _kind; } }
        public int Level { get { return _level; } }
        public HardwareState State { get { return _state; } set { _state = value; } }
        public int Days { get { return _days; } set { _days = value; } }

        /// <summary>
        /// 是否可以升级
        /// </summary>
        public bool CanUpgrade() {
            // A next_level of 0 or less marks the top level of this kind.
            return ConfManager.Instance.HardwareKinds[_kind].HardwareLevels[_level].next_level > 0;
        }

        /// <summary>
        /// 日计时，计时结束或开始老化时返回true
        /// </summary>
        public bool RefreshDay() {
            int year = _school_info.TimeManager.CurrentYear;
            if(_state == HardwareState.Normal) {
                int keep_year = ConfManager.Instance.HardwareKinds[_kind].HardwareLevels[_level].keep_year;
                // A keep_year of 0 or less turns aging off. Example: keep_year 5 and finished in
                // year 10 turns Aging on the first tick where the current year is 15 or later.
                if(keep_year > 0 && year - _year >= keep_year) {
                    _state = HardwareState.Aging;
                    return true;
                }
                return false;
            }
            // The day tick never leaves Aging; only a change of State made elsewhere ends it.
            if(_state == HardwareState.Aging) {
                return false;
            }
            // The remaining states count down. A Days value already at 0 completes on this tick
            // instead of going negative.
            if(_days > 0) {
                _days--;
            }
            if(_days > 0) {
                return false;
            }
            // Only an upgrade changes the level, to the configured next level. Build and Renew
            // return to Normal at the same level.
            if(_state == HardwareState.Upgrade) {
                _level = ConfManager.Instance.HardwareKinds[_kind].HardwareLevels[_level].next_level;
            }
            _state = HardwareState.Normal;
            // Finishing any work restarts the aging clock from this year.
            _year = year;
            return true;
        }

        public override void Init() { }

        public override void Init(Hashtable table) {
            if(table == null) {
                return;
            }
            _ident = !table.ContainsKey("ident") ? _ident : int.Parse(table["ident"].ToString());
            _kind = !table.ContainsKey("kind") ? _kind : int.Parse(table["kind"].ToString());
            _level = !table.ContainsKey("level") ? _level : int.Parse(table["level"].ToString());
            // The state is stored as the enum's integer value, matching Pack.
            _state = !table.ContainsKey("state") ? _state : (HardwareState)int.Parse(table["state"].ToString());
            _days = !table.ContainsKey("days") ? _days : int.Parse(table["days"].ToString());
            _year = !table.ContainsKey("year") ? _year : int.Parse(table["year"].ToString());
        }

        public override Hashtable Pack() {
            Hashtable table = new Hashtable();
            table["ident"] = _ident;
            table["kind"] = _kind;
            table["level"] = _level;
            table["state"] = (int)_state;
            table["days"] = _days;
            table["year"] = _year;
            return table;
        }
    }
}
