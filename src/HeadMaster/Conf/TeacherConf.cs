/*
 * Configuration rows for teachers and hiring: levels with pay, age and promotion links, the
 * effects of each level on each subject, subjects, initial staff, hiring methods, and the weighted
 * tables each method draws levels from. TeacherEffect and TeachSubject inherit EffectConf.
 * EmploySelf and EnrollRandom reuse LevelWeight. EmployInti reuses the EmployHead layout of
 * parallel costs, fees, weights and levels lists.
 */
using System.Collections.Generic;

namespace HeadMaster.Conf
{
	// 教师等级, 配置顺序为高等级在前, up_next 紧排在本级之前
	public class TeacherLevel
	{
		public int level;
		public string name;
		public int wage;
		public int score;
		public int prestige;
		public int stu_count;
		public int retire_age;
		public int min_age;
		public int max_age;
		public int up_next;
		public int down_next;
		public int recom_level;
		public int cost;
		public int fire_fee;
		public int fire_feel;
		public Dictionary<int, TeacherEffect> TeacherEffects;
	}

	// 某等级教师教某科目的效果
	public class TeacherEffect : EffectConf
	{
	}

	// 科目, 效果为每节课的效果
	public class TeachSubject : EffectConf
	{
		public int id;
		public string name;
		public int weight;
		public int must;
		public int less_count;
		/// <summary>
		/// CourseInfo.CourseExpect multiplies the students taking this subject by this value, so
		/// 120 students at a ratio of 2 need 240 units of teaching capacity.
		/// </summary>
		public int stu_ratio;
		public float tea_ratio;
	}

	// 初始教师
	public class TeacherInit
	{
		public int level;
		public int subject;
		public int count;
	}

	// 招聘方式, id 同 EmployType
	public class EmployItem
	{
		public int id;
		public string name;
		public string use;
		public string unuse;
		public int limit;
		public string prompt;
		public int cost;
		public int day;
		public int mincd;
		public int maxcd;
		public string trigger;
	}

	// 师范培养: 学校等级 + 科目 -> 教师等级与人数
	public class EmployTrain
	{
		public int school_level;
		public int subject;
		public int level;
		public int min_count;
		public int max_count;
	}

	// 按权重抽取等级 (权重之和不超过 total_weight, 余下为落空)
	public class LevelWeight
	{
		/// <summary>
		/// For example, weights of 30 and 50 under a total of 100 leave a 20 in 100 chance of
		/// drawing no level.
		/// </summary>
		public int total_weight;
		public List<int> weights;
		public List<int> levels;
	}

	// 自主招聘
	public class EmploySelf : LevelWeight
	{
		public int school_level;
	}

	// 猎头招聘
	public class EmployHead
	{
		public int school_level;
		public List<int> costs;
		public List<int> fees;
		public List<int> weights;
		public List<int> levels;
	}

	// 国际招聘, 与猎头招聘同样的格式
	public class EmployInti : EmployHead
	{
	}
}
