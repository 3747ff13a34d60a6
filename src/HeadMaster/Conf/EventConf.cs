/*
 * Plain configuration rows for campus events: the events themselves, their appearance rates in
 * bands of a limit value, their possible results, and the date points and date ranges that fire
 * triggers by key. None of these types has behaviour. The rows share an id field.
 */
using System.Collections.Generic;

namespace HeadMaster.Conf
{
	// 校园事件, id 的百位为类别: 1学生 2教师 3校风 4设施 5招生 6课程
	public class ThingItem
	{
		/// <summary>
		/// The hundreds digit is the category, so an id of 305 falls in category 3.
		/// </summary>
		public int id;
		public int level_limit;
		public int teach_flag;
		public int use_money;
		public int skill;
		public int count;
		public int have_flag;
		public List<int> levels;
		public int limit_type;
		public int hkind;
		public string name;
		public string desc;
		public string sound;
		public string handle_left;
		public string handle_middle;
		public string handle_right;
	}

	// 事件出现概率, 按限制值分档
	public class ThingAppear
	{
		public int id;
		public int down_limit;
		public int up_limit;
		public int rate;
		public int keep_down;
		public int keep_up;
		public int result_down;
		public int result_up;
	}

	// 事件结果, handle -1:未处理 1:已处理
	public class ThingResult
	{
		public int rid;
		public int id;
		public int handle;
		public int weight;
		public int add_flag;
		public int up_flag;
		public int effect_type;
		public int effect_value;
		public string desc;
		public string middle;
		public string sound;
	}

	// 触发点: month/day 小于0为每月/每天
	public class TriggerPoint
	{
		public string key;
		public int year;
		/// <summary>
		/// A value below zero matches every month, so month -1 with day 1 fires on the first of
		/// each month.
		/// </summary>
		public int month;
		public int day;
	}

	// 触发时段: 开始日 Start, 之间每天 Work, 结束日 Stop
	public class TriggerFixed
	{
		public string key;
		public int begin_month;
		public int begin_day;
		public int end_month;
		public int end_day;
	}
}
