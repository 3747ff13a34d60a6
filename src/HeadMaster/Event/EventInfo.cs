/*
 * Holds an event's name and its argument table. Init fills them from a Hashtable with the keys
 * "name" and "args", and Pack builds a new table of the same shape, so a packed event can be
 * passed to Init again.
 */
using System.Collections;

namespace HeadMaster.Event
{
    /// <summary>
    /// 事件信息类
    /// </summary>
    public class EventInfo
    {
        public string _name;
        public Hashtable _args;

        public EventInfo()
        {
            _name = string.Empty;
            _args = new Hashtable();
        }

        /// <summary>
        /// 数据重置
        /// </summary>
        public void Reset()
        {
            // Only the arguments are cleared; the name keeps its last value.
            _args.Clear();
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        public void Init(Hashtable table)
        {
            if (table == null)
            {
                return;
            }
            // A missing "name" key keeps the current name instead of blanking it.
            _name = table.ContainsKey("name") ? table["name"].ToString() : _name;
            if (table.ContainsKey("args"))
            {
                // The as cast leaves _args null when the "args" value is not a Hashtable.
                _args = table["args"] as Hashtable;
            }
        }

        /// <summary>
        /// 数据打包
        /// </summary>
        /// <returns>数据</returns>
        public Hashtable Pack()
        {
            Hashtable result = new Hashtable()
            {
                {"name", _name},
                {"args", _args},
            };
            return result;
        }
    }
}
