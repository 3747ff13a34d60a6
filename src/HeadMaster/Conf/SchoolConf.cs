/*
 * Configuration rows for school-wide settings: levels, reputation and satisfaction tiers, the
 * month calendar, prestige parts, policies, activities, clubs, sponsorship and exam rewards.
 * EffectConf is the only type here with behaviour. It holds pairs of effect id and value and
 * returns 0 for any id a row lacks. Policies and clubs inherit it, and so do facility levels,
 * teacher effects and subjects in the other files. Several tier tables are meant to be read in
 * ascending order of a lower bound.
 */
using System.Collections.Generic;

namespace HeadMaster.Conf
{
	// 带效果加成的配置行, 效果ID见 EffectType
	public class EffectConf
	{
		/// <summary>
		/// Keyed by effect id and created empty for every row, so subclasses start with no effects
		/// and lookups never meet a null dictionary.
		/// </summary>
		public Dictionary<int, float> effects = new Dictionary<int, float>();

		/// <summary>
		/// TryGetValue leaves a missing id at 0. CorporInfo and CourseInfo sum these lookups over
		/// many rows, so an absent effect adds nothing instead of failing.
		/// </summary>
		public float GetEffect(int id)
		{
			float value;
			return effects.TryGetValue(id, out value) ? value : 0f;
		}
	}

	// 学校等级, 按声望下限升序
	public class SchoolLevel
	{
		public int level;
		public string name;
		public string organ;
		public int prestige;
		public int enroll_base;
		public int fixed_sponsor;
		public int share_add;
		public int seek_money;
		public Dictionary<int, int> charge_ratios;
		public Dictionary<int, int> choose_fees;
	}

	// 知名度档次, 按下限升序; spread_limit 为本档上限, 0 为最高档
	public class SchoolRepute
	{
		public int repute;
		public string name;
		public int spread_limit;
		public int money_point;
	}

	// 组织满意度档次, 按下限升序
	public class OrganiseFeel
	{
		public int feel;
		public int bonus_add;
	}

	// 月份: 本月之前的教学天数, 各年级本月的教学天数
	public class SchoolMonth
	{
		public int month;
		public int study_day;
		/// <summary>
		/// GradeInfo.ResetDayInfo treats a day as a study day for a grade when the current day is
		/// at most this value, so a value of 20 makes days 1 to 20 study days in this month.
		/// </summary>
		public Dictionary<int, int> grade_days;
	}

	// 评分/声望构成
	public class PrestigeRadio
	{
		public int kind;
		public string name;
		public int radio;
		public int max;
		public int year_limit;
	}

	// 政策, show 为0的是同类默认政策
	public class SchoolPolicy : EffectConf
	{
		public int id;
		public int kind;
		public int show;
		public int day;
		public int cost;
		public string name;
		public string use;
		public string unuse;
		public string prompt;
	}

	// 学校活动
	public class SchoolActive
	{
		public int id;
		public int type;
		public int level_limit;
		public int start_year;
		public int times_year;
		public int ask_month;
		public int ask_day;
		public int hold_month;
		public int hold_day;
		public int money_type;
		public int year_flag;
		public string name;
		public string ask_desc;
		public string ask_left;
		public string ask_middle;
		public string ask_right;
		public string hold_desc;
		public string hold_middle;
		public string hold_sound;
		public string nhold_desc;
		public string nhold_middle;
		public string nhold_sound;
		public int effect_type;
		public int hold_effect;
		public int nhold_effect;
		public int keep_days;
	}

	// 社团
	public class SchoolCorpor : EffectConf
	{
		public int id;
		public string name;
		public string desc;
		public string create;
		public string dismiss;
		public int limit;
		public string prompt;
	}

	// 赞助, tier 1:普通 2:插屏广告 3:激励广告
	public class SchoolSponsor
	{
		public int school_level;
		public int tier;
		public int money;
		public string prompt;
	}

	// 历届政审合计对应的捐赠比例
	public class SchoolQualt
	{
		public int down_limit;
		public int up_limit;
		public int wish_ratio;
	}

	// 考试奖励
	public class TestBonus
	{
		public int school_level;
		public int money;
		public int feel;
	}

	// 会考奖励
	public class HtestBonus
	{
		public int school_level;
		public int tea_money;
		public int stu_money;
		public int fir_money;
		public int stu_feel;
		public int fir_feel;
		public int tea_feel;
	}

	// 会考宣传, admits: 录取层次 -> 每人知名度
	public class HtestSpread
	{
		public int school_level;
		public int admit_money;
		public int admit_repute;
		public Dictionary<int, float> admits;
		public int first_money;
		public int first_repute;
	}

	// 上级拨款, admits: 录取层次 -> 每人拨款
	public class OrganBonus
	{
		public int school_level;
		public int money;
		public Dictionary<int, int> admits;
	}
}
