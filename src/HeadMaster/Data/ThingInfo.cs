/*
 * Holds miscellaneous records keyed by id, each with a keep countdown, a result countdown and a
 * free-form argument table, and saves and restores them as a list under the thing key. GetThing
 * creates records on first request, and each record's RefreshDay advances its countdowns by one
 * day.
 */
using System.Collections;
using System.Collections.Generic;

namespace HeadMaster.Data
{
	// 杂项数据
	public class ThingData : BasicInfo
	{
		private int _id;
		// 杂项ID
		public int ID
		{
			get { return _id; }
		}

		// 保留天数
		private int _keep_day;
		public int KeepDay
		{
			get { return _keep_day; }
			set { _keep_day = value; }
		}
		
		// 结果天数
		private int _result_day;
		public int ResultDay
		{
			get { return _result_day; }
			set { _result_day = value; }
		}

		// 杂项参数
		private Hashtable _args;
		public Hashtable Args
		{
			get { return _args; }
			set { _args = value; }
		}

		// 构造函数
		public ThingData()
		{
			_id = 0;
			_keep_day = 0;
			_result_day = 0;
			_args = new Hashtable();
		}
		public ThingData(int id)
		{
			_id = id;
			_keep_day = 0;
			_result_day = 0;
			_args = new Hashtable();
		}
		
		// 刷新天数 返回结果是否达到
		public bool RefreshDay()
		{
			// A result countdown that reaches zero returns true at once, so keep_day is not
			// decremented that day; e.g. result_day 2 and keep_day 3 give false with keep 2, then
			// true with keep still 2.
			if (_result_day > 0)
			{
				_result_day--;
				if (_result_day == 0)
				{
					return true;
				}
			}

			if (_keep_day > 0)
			{
				_keep_day--;
			}

			// Args are cleared on every call while keep_day is 0, including when it was already 0.
			if (_keep_day == 0)
			{
				_args.Clear();
			}

			return false;
		}
		
		// 重置
		public void Reset()
		{
			_keep_day = 0;
			_result_day = 0;
			_args.Clear();
		}

		// 初始化
		public override void Init()
		{
			Reset();
		}

		// 初始化
		public override void Init(Hashtable table)
		{
			Reset();
			
			if (table == null) return;
			
			// Values are parsed through ToString, so numeric or string forms both work; missing
			// keys keep the values set by Reset or the constructor.
			_id = !table.ContainsKey("id") ? _id : int.Parse(table["id"].ToString());
			_keep_day = !table.ContainsKey("keep_day") ? _keep_day : int.Parse(table["keep_day"].ToString());
			_result_day = !table.ContainsKey("result_day") ? _result_day : int.Parse(table["result_day"].ToString());

			if (table.ContainsKey("args"))
			{
				// The saved args table is taken by reference, and a value that is not a Hashtable
				// becomes null.
				_args = table["args"] as Hashtable;
			}
		}

		// 打包
		public override Hashtable Pack()
		{
			return new Hashtable
			{
				["id"] = _id,
				["keep_day"] = _keep_day,
				["result_day"] = _result_day,
				["args"] = _args
			};
		}
	}

	
	// 杂项信息
	public class ThingInfo : CommonInfo
	{
		// 杂项字典
		private Dictionary<int, ThingData> _thing_dict;

		// 构造函数
		public ThingInfo (SchoolInfo school) : base(school)
		{
			_thing_dict = new Dictionary<int, ThingData>();
		}

		public ThingData GetThing(int id)
		{
			// Unknown ids get a new empty record stored on first request, so callers never receive
			// null.
			if (!_thing_dict.ContainsKey(id))
			{
				_thing_dict[id] = new ThingData(id);
			}
			return _thing_dict[id];
		}

		// 每日触发
		protected override void Dayhandle()
		{
		}
		
		// 重置
		private void Reset()
		{
			_thing_dict.Clear();
		}

		// 初始化
		public override void Init()
		{
			Reset();
		}

		// 初始化
		public override void Init(Hashtable table)
		{
			Reset();
			
			if (table == null) return;
			
			if (table.ContainsKey("thing"))
			{
				ArrayList array = table["thing"] as ArrayList;
				
				foreach (object o in array)
				{
					ThingData data = new ThingData();
					data.Init(o as Hashtable);
					// If the saved list repeats an id, the last record wins.
					_thing_dict[data.ID] = data;
				}
			}
		}

		// 打包
		public override Hashtable Pack()
		{
			ArrayList array = new ArrayList();
			
			foreach (ThingData data in _thing_dict.Values)
			{
				array.Add(data.Pack());
			}

			Hashtable table = new Hashtable();
			table["thing"] = array;
			
			return table;
		}
	}
}
