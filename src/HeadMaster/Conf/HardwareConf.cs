/*
 * Configuration rows for school facilities: a facility kind, the build, upgrade, renewal and
 * upkeep figures for each level, and the facilities a school starts with. HardwareLevel inherits
 * EffectConf, so an effect id that a level lacks reads as 0.
 */
using System.Collections.Generic;

namespace HeadMaster.Conf
{
	// 设施类型; HardwareLevels/Levels 由 HardwareLevels 表填入
	public class HardwareKind
	{
		public int kind;
		public string name;
		public string effect_name;
		public int area;
		public int capacity;
		public int must;
		/// <summary>
		/// Keyed by level and created empty, so level rows can be added without a null check.
		/// </summary>
		public Dictionary<int, HardwareLevel> HardwareLevels = new Dictionary<int, HardwareLevel>();
		/// <summary>
		/// Has no initializer and stays null until it is filled.
		/// </summary>
		public List<int> Levels;
	}

	// 设施等级, 效果为每座设施的效果
	public class HardwareLevel : EffectConf
	{
		public int kind;
		public int level;
		public string name;
		public int build_cost;
		public int build_day;
		public int upgrade_cost;
		public int upgrade_day;
		public int renew_cost;
		public int renew_day;
		public int keep_cost;
		public int keep_year;
		public int destroy_add;
		public int next_level;
		public int score;
		public int prestige;
	}

	// 初始设施
	public class HardwareInit
	{
		public int kind;
		public int level;
		public int count;
	}
}
