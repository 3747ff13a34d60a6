/*
 * Tracks the school's active policies as a map from id to remaining days, with config supplying
 * each policy's kind, visibility and effect. Policies with show of 0 act as hidden defaults for
 * their kind: Init seeds them, setting another policy of that kind removes the default, and
 * deleting one restores it with its configured days. The daily tick counts down positive
 * durations, drops policies that reach 0 with a stop event, and raises a refresh event when
 * anything counted. Save and load pass the map through HashCodeTool, and loading discards ids that
 * are no longer configured.
 */
using System.Collections;
using System.Collections.Generic;

using HeadMaster.Base;
using HeadMaster.Conf;

namespace HeadMaster.Data {
    public class PolicyInfo: CommonInfo {

        /// <summary>
        /// Value is the remaining days. A value of 0 or less is never counted down, so such a
        /// policy stays until deleted.
        /// </summary>
        private Dictionary<int, int> _policy_dict;

        public event RefreshEvent OnDataRefresh;
        public event ChangeEvent OnPolicyStop;

        public PolicyInfo(SchoolInfo school) : base(school) {
            _policy_dict = new Dictionary<int, int>();
        }
        /// <summary>
        /// 是否已经存在
        /// </summary>
        public bool HasExist(int id) {
            return _policy_dict.ContainsKey(id);
        }
        /// <summary>
        /// 获取政策
        /// </summary>
        public int GetPolicy(int id) {
            // Absent ids also give 0, the same as a policy stored with 0 days.
            if(!_policy_dict.ContainsKey(id)) {
                return 0;
            }
            return _policy_dict[id];
        }
        /// <summary>
        /// 删除政策
        /// </summary>
        public void DelPolicy(int id) {
            // The hidden default of the same kind is reinstated even when id was not present.
            _policy_dict.Remove(id);
            SchoolPolicy un = GetUnShow(id);
            if(un != null) {
                _policy_dict[un.id] = un.day;
            }
        }
        /// <summary>
        /// 设置政策
        /// </summary>
        public void SetPolicy(int id, int day) {
            // Overwrites any earlier duration and drops the hidden default of the same kind.
            _policy_dict[id] = day;
            SchoolPolicy un = GetUnShow(id);
            if(un != null) {
                _policy_dict.Remove(un.id);
            }
        }
        /// <summary>
        /// 获取指定的效果加成值
        /// </summary>
        public float GetEffect(int grade, int id) {
            float effect = 0;
            SchoolPolicy policy;
            foreach(KeyValuePair<int, int> kp in _policy_dict) {
                policy = ConfManager.Instance.SchoolPolicy2s[kp.Key];
                // For example, 20003 applies only to grade 2, while 42 applies to every grade.
                if(policy.id < 10000 || policy.id / 10000 == grade) {
                    // 统一格式为policykind1 + policyid4
                    effect += policy.GetEffect(id);
                }
            }
            return effect;
        }
        /// <summary>
        /// 刷新日计时
        /// </summary>
        protected override void Dayhandle() {
            bool flag = false;
            List<int> list = new List<int>();
            // Keys are gathered first because the dictionary cannot be changed while it is being
            // enumerated.
            foreach(KeyValuePair<int, int> kv in _policy_dict) {
                if(kv.Value > 0) {
                    list.Add(kv.Key);
                    flag = true;
                }
            }
            foreach(int key in list) {
                _policy_dict[key] -= 1;
                // Reaching exactly 0 ends the policy and sends its id with the stop event. The
                // hidden default is not restored here, unlike in DelPolicy.
                if(_policy_dict[key] == 0) {
                    _policy_dict.Remove(key);
                    DoChangeEvent(OnPolicyStop, key);
                }
            }
            if(flag) {
                DoRefreshEvent(OnDataRefresh);
            }
        }
        /// <summary>
        /// 获取次级政策
        /// </summary>
        protected SchoolPolicy GetUnShow(int id) {
            // Returns the first configured policy of the same kind with a different id and show of
            // 0, or null if there is none.
            SchoolPolicy policy = ConfManager.Instance.SchoolPolicy2s[id];
            foreach(SchoolPolicy una in ConfManager.Instance.SchoolPolicy2s.Values) {
                if(una.kind == policy.kind && una.id != policy.id && una.show == 0) {
                    return una;
                }
            }
            return null;
        }
        /// <summary>
        /// 重置数据
        /// </summary>
        private void Reset() {
            _policy_dict.Clear();
        }
        /// <summary>
        /// 初始化
        /// </summary>
        public override void Init() {
            Reset();
            foreach(SchoolPolicy val in ConfManager.Instance.SchoolPolicy2s.Values) {
                if(val.show == 0) {
                    _policy_dict[val.id] = val.day;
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
            if(table.ContainsKey("policy")) {
                // 防止批量修改
                HashCodeTool.Decode(table["policy"] as Hashtable, _policy_dict);
                // Ids missing from config are dropped, because GetEffect and GetUnShow look every
                // stored id up in config.
                List<int> list = new List<int>();
                foreach(KeyValuePair<int, int> kv in _policy_dict) {
                    if(!ConfManager.Instance.SchoolPolicy2s.ContainsKey(kv.Key)) {
                        list.Add(kv.Key);
                    }
                }
                foreach(int key in list) {
                    _policy_dict.Remove(key);
                }
            }
        }
        /// <summary>
        /// 打包
        /// </summary>
        public override Hashtable Pack() {
            Hashtable table = new Hashtable();
            table["policy"] = HashCodeTool.Encode(_policy_dict);
            return table;
        }
    }
}
