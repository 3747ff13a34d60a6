/*
 * Configuration rows for students: ability levels linked through up_next and down_next, grades,
 * transfer reasons, tuition and publicity options, intake weighting, universities, admission
 * tiers, exams, score bands, stories, medals and skill contests. EnrollRandom inherits the
 * weighted level draw of LevelWeight and adds the charge option and ratio band it applies to.
 * GradeInfo reads StudentLevels for up_limit and the up_next chain, StudentScores for score bands,
 * and StudentUnivs and StudentAdmits for admissions.
 */
using System.Collections.Generic;

namespace HeadMaster.Conf
{
	// 学生层次
	public class StudentLevel
	{
		public int level;
		public string name;
		/// <summary>
		/// GradeInfo.RandomScores follows up_next until a level points at itself or at a missing
		/// level. Each step lowers the base score rate by 0.15, so a level two steps below the top
		/// starts at 0.5 instead of 0.8.
		/// </summary>
		public int up_next;
		public int down_next;
		/// <summary>
		/// This is also the number of study points per student that gives the full 10 % score
		/// bonus. It is also the number of skill points spent for one student of this level to
		/// learn a skill.
		/// </summary>
		public int up_limit;
		public int down_limit;
	}

	// 年级 1-3
	public class StudentGrade
	{
		public int grade;
		public string name;
		public int start_day;
		public int total_day;
		public float press_point;
	}

	// 转学原因, 键为 TransferType
	public class EnrollTrans
	{
		public int reason;
		public string name;
	}

	// 学费选项
	public class EnrollCharge
	{
		public int id;
		public int school_level;
		public int charge;
	}

	// 招生宣传费选项
	public class EnrollSpend
	{
		public int school_level;
		public int spend;
	}

	// 招生层次随机, 按计划/预计比例分档
	public class EnrollRandom : LevelWeight
	{
		public int charge_id;
		public float down_ratio;
		public float up_ratio;
	}

	// 大学
	public class StudentUniv
	{
		public int id;
		public string name;
		public int quality_limit;
		public int min_score;
	}

	// 录取层次
	public class StudentAdmit
	{
		public int level;
		public string name;
		public int per_score;
		public int per_prestige;
		public int is_benke;
		public int is_yiben;
		public int is_zhongben;
		public int min_score;
	}

	// 考试
	public class StudentTest
	{
		public int id;
		public string name;
		public string desc;
		public string middle;
		public int year_flag;
		public int start_year;
		public int month;
		public int day;
		public int reward;
	}

	// 成绩分段
	public class StudentScore
	{
		public int id;
		public int down;
		public int up;
	}

	// 学生故事
	public class StudentStory
	{
		public int id;
		public string name;
		public int skill;
		public int skill_down;
		public int skill_up;
		public int qualt_limit;
		public int start_year;
		public int score;
		public int prestige;
	}

	// 奖牌
	public class StudentMedal
	{
		public int id;
		public string name;
		public int skill;
		public int loop;
		public int total_weight;
		public int score;
		public int prestige;
	}

	// 技能比赛
	public class StudentCtest
	{
		public int id;
		public string name;
		public string vice;
		public int skill;
		public int score;
		public int prestige;
		public int start_year;
		public int times_year;
		public int begin_month;
		public int begin_day;
		public int end_month;
		public int end_day;
	}

	// 技能比赛计算: 比赛 + 年级
	public class StudentCcalc
	{
		public int ctest;
		public int grade;
		public int up_rate;
		public int down_rate;
		public int total_weight;
		public int max_count;
	}
}
