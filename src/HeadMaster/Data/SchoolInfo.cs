/*
 * Holds the school's own numbers (money, area, repute, feelings, loan, flags) and routes reads,
 * writes and day and month work to the nine sub-infos it owns. Typed value lookups use the
 * school's own fields first and otherwise pass to StudentInfo. Effects add up the contributions of
 * five sub-infos. Prestige is the sum of the per-kind values listed in PrestigeRadios, and that
 * sum maps to a school level. Init rebuilds the state for a new game or from a saved table, and
 * Pack writes the keys Init(table) reads, nesting each sub-info's own table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using HeadMaster.Base;
using HeadMaster.Conf;

namespace HeadMaster.Data
{
	/// <summary>
	/// Root of the school's state. The sub-infos are created once here and never replaced, because
	/// StageManager subscribes to their events right after construction; Init only re-initialises
	/// them. Subscribing to the calendar in the constructor makes the daily processing run before
	/// StageManager's own day handler (triggers and autosave).
	/// </summary>
	public class SchoolInfo : BasicInfo
	{
		private ITimeManager _time_manager;
		private string _name;
		private long _money;
		private int _area;
		private int _repute;
		private int _prestige;
		private int _level;
		private int _student_feel;
		private int _teacher_feel;
		private int _organise_feel;
		// 剩余贷款
		private int _rest_loan;
		// 每月还款
		private int _month_loan;
		// 上课期间
		private bool _teach;
		// 学校已倒闭
		private bool _break;
		// 新手引导已完成
		private bool _guide;
		// 月度账单待付
		private bool _expend_flag;

		private TeacherInfo _teacher_info;
		private StudentInfo _student_info;
		private HardwareInfo _hardware_info;
		private PolicyInfo _policy_info;
		private ThingInfo _thing_info;
		private EnrollInfo _enroll_info;
		private CourseInfo _course_info;
		private ActivityInfo _activity_info;
		private CorporInfo _corpor_info;
		// 由学校直接驱动的子信息，顺序即初始化与每日处理的顺序
		private List<CommonInfo> _info_list;

		public SchoolInfo(ITimeManager time_manager)
		{
			_time_manager = time_manager;
			_name = string.Empty;
			_teacher_info = new TeacherInfo(this);
			_student_info = new StudentInfo(this);
			_hardware_info = new HardwareInfo(this);
			_policy_info = new PolicyInfo(this);
			_thing_info = new ThingInfo(this);
			_enroll_info = new EnrollInfo(this);
			_course_info = new CourseInfo(this);
			_activity_info = new ActivityInfo(this);
			_corpor_info = new CorporInfo(this);
			_info_list = new List<CommonInfo> { _teacher_info, _student_info, _hardware_info, _policy_info, _thing_info,
				_enroll_info, _course_info, _activity_info, _corpor_info };
			// The handlers are subscribed only here and Init never subscribes again, so reloading
			// a game does not double the daily or monthly processing.
			_time_manager.OnDayChange += OnDayChange;
			_time_manager.OnMonthChange += OnMonthChange;
		}

		public event ChangeSEvent OnNameChange;
		public event ChangeLEvent OnMoneyChange;
		// 参数为变化前的等级
		public event ChangeEvent OnLevelChange;
		public event ChangeEvent OnPrestigeChange;

		public ITimeManager TimeManager { get { return _time_manager; } }
		public TeacherInfo TeacherInfo { get { return _teacher_info; } }
		public StudentInfo StudentInfo { get { return _student_info; } }
		public HardwareInfo HardwareInfo { get { return _hardware_info; } }
		public PolicyInfo PolicyInfo { get { return _policy_info; } }
		public ThingInfo ThingInfo { get { return _thing_info; } }
		public EnrollInfo EnrollInfo { get { return _enroll_info; } }
		public CourseInfo CourseInfo { get { return _course_info; } }
		public ActivityInfo ActivityInfo { get { return _activity_info; } }
		public CorporInfo CorporInfo { get { return _corpor_info; } }

		public string Name { get { return _name; } }
		public long Money { get { return _money; } }
		public int Area { get { return _area; } }
		public int Repute { get { return _repute; } }
		public int Prestige { get { return _prestige; } }
		public int Level { get { return _level; } }
		public int OrganiseFeel { get { return _organise_feel; } }
		public int RestLoan { get { return _rest_loan; } }
		public int MonthLoan { get { return _month_loan; } }
		public bool Teach { get { return _teach; } }
		public bool Break { get { return _break; } set { _break = value; } }
		public bool Guide { get { return _guide; } set { _guide = value; } }
		public bool ExpendFlag { get { return _expend_flag; } set { _expend_flag = value; } }

		public void IncreaseMoney(long value)
		{
			_money += value;
			// Fires with the new balance on every call, including a change of 0.
			if (OnMoneyChange != null) OnMoneyChange(_money);
		}

		// 资金不足时不扣除，返回false
		public bool DecreaseMoney(long value)
		{
			// Example: with 100 money, DecreaseMoney(150) returns false and leaves 100, while
			// DecreaseMoney(100) succeeds and leaves 0.
			if (_money < value)
				return false;
			IncreaseMoney(-value);
			return true;
		}

		public void IncreaseArea(int value)
		{
			_area += value;
		}

		// 声誉不低于0
		public void IncreaseRepute(int value)
		{
			// Repute is one of the prestige kinds, so every repute change recomputes prestige.
			// That can fire the prestige and level events.
			_repute = Math.Max(0, _repute + value);
			CalcPrestige();
		}

		public void ChgStudentFeel(int value)
		{
			// Unlike repute, the feelings have no lower bound and do not trigger a prestige
			// recomputation.
			_student_feel += value;
		}

		public void ChgTeacherFeel(int value)
		{
			_teacher_feel += value;
		}

		public void AddValue(int type, int value)
		{
			// Types the school does not hold itself fall through to StudentInfo, as they do in
			// GetValue.
			switch ((ValueType)type) {
				// Example: with 30 money, a value of -50 is raised to -30 and leaves 0.
				case ValueType.Money:
					// A loss takes at most the money there is.
					IncreaseMoney(Math.Max(value, -_money));
					break;
				case ValueType.Repute:
					IncreaseRepute(value);
					break;
				case ValueType.StudentFeel:
					ChgStudentFeel(value);
					break;
				case ValueType.TeacherFeel:
					ChgTeacherFeel(value);
					break;
				case ValueType.OrganizeFeel:
					_organise_feel += value;
					break;
				default:
					_student_info.AddValue(type, value);
					break;
			}
		}

		/// <summary>
		/// grade and level are only passed on to StudentInfo; the school's own types ignore them.
		/// </summary>
		public long GetValue(int type, int grade = -1, int level = -1)
		{
			switch ((ValueType)type) {
				case ValueType.Money:
					return _money;
				case ValueType.Repute:
					return _repute;
				case ValueType.StudentFeel:
					return _student_feel;
				case ValueType.TeacherFeel:
					return _teacher_feel;
				case ValueType.OrganizeFeel:
					return _organise_feel;
			}
			return _student_info.GetValue(type, grade, level);
		}

		/// <summary>
		/// Money of a MoneyType: SchoolParams["Money" + type] once for types 1-2, per student for
		/// 101-102 and per teacher for 201-202.
		/// </summary>
		public int GetMoney(int type)
		{
			// The unit is looked up for every type, so each type needs a "Money"+type entry.
			// Example: type 101 reads "Money101"; with a unit of 50 and a TotalCount1 of 40 it
			// returns 2000. Type 2 returns its unit unchanged because 2 / 100 is 0.
			int unit = ConfManager.Instance.SchoolParams["Money" + type];
			switch (type / 100) {
				case 1:
					return unit * _student_info.TotalCount1;
				case 2:
					return unit * _teacher_info.TotalCount;
			}
			return unit;
		}

		/// <summary>
		/// Total effect id for a grade (-1: the whole school): facilities, teachers, policies,
		/// clubs and the grade's timetable.
		/// </summary>
		public float GetEffect(int grade, int id)
		{
			// Only the policy and course parts take the grade. Facility, teacher and club effects
			// are the same for every grade.
			return _hardware_info.GetEffect(id) + _teacher_info.GetEffect(id) + _policy_info.GetEffect(grade, id)
				+ _corpor_info.GetEffect(id) + _course_info.GetEffect(grade, id);
		}

		/// <summary>
		/// Kinds without a case count 0. Repute's prestige is capped at the max of its
		/// PrestigeRadio2s entry.
		/// </summary>
		public int GetPrestige(int kind)
		{
			switch ((PrestigeType)kind) {
				case PrestigeType.Teacher:
					return _teacher_info.CalcPrestige();
				case PrestigeType.Hightest:
					return _student_info.CalcHtestPrestige();
				case PrestigeType.Hardware:
					return _hardware_info.CalcPrestige();
				case PrestigeType.Contest:
					return _student_info.CalcCtestPrestige();
				case PrestigeType.Notable:
					return _student_info.CalcNotablePrestige();
				case PrestigeType.Repute:
					// Example: repute 1500 with a max of 1000 adds 1000 to prestige.
					return Math.Min(_repute, ConfManager.Instance.PrestigeRadio2s[kind].max);
			}
			return 0;
		}

		/// <summary>
		/// Mirrors GetPrestige case for case but returns scores. Here repute is counted uncapped.
		/// </summary>
		public int GetScore(int kind)
		{
			switch ((PrestigeType)kind) {
				case PrestigeType.Teacher:
					return _teacher_info.CalcScore();
				case PrestigeType.Hightest:
					return _student_info.CalcHtestScore();
				case PrestigeType.Hardware:
					return _hardware_info.CalcScore();
				case PrestigeType.Contest:
					return _student_info.CalcCtestScore();
				case PrestigeType.Notable:
					return _student_info.CalcNotableScore();
				case PrestigeType.Repute:
					return _repute;
			}
			return 0;
		}

		// 综合评分：各项评分之和
		public int CalcScore()
		{
			int score = 0;
			// Only kinds listed in PrestigeRadios count, so a kind missing from that list adds
			// nothing. The same holds for SumPrestige.
			foreach (PrestigeRadio conf in ConfManager.Instance.PrestigeRadios)
				score += GetScore(conf.kind);
			return score;
		}

		// 名望：各项名望之和
		private int SumPrestige()
		{
			int prestige = 0;
			foreach (PrestigeRadio conf in ConfManager.Instance.PrestigeRadios)
				prestige += GetPrestige(conf.kind);
			return prestige;
		}

		/// <summary>
		/// Recomputes prestige and the level it falls in. Prestige and level events fire only on a
		/// real change, the level event with the old level after Level already holds the new one.
		/// </summary>
		public void CalcPrestige()
		{
			int prestige = SumPrestige();
			// An unchanged total returns before the level is recomputed. This is correct only
			// because the level depends on prestige alone.
			if (prestige == _prestige)
				return;
			_prestige = prestige;
			int old_level = _level;
			_level = ConfManager.Instance.GetSchoolLevel(_prestige).level;
			if (OnPrestigeChange != null) OnPrestigeChange(_prestige);
			if (_level != old_level && OnLevelChange != null) OnLevelChange(old_level);
		}

		// 开课，学年开始时升年级
		public void TeachStart(bool first = false)
		{
			_teach = true;
			// Without first, only the teaching flag is set.
			if (first)
				_student_info.EnterNewYear();
		}

		// 停课，假期清空心情
		public void TeachStop()
		{
			_teach = false;
			_student_info.ResetEmotion();
		}

		// 没有未还贷款时可以贷款
		public bool CanLoan()
		{
			// Only one loan at a time: any unpaid remainder blocks a new one.
			return _rest_loan == 0;
		}

		/// <summary>
		/// Takes a loan: the money is paid out now and repaid month_fee a month with the monthly
		/// bill (GetLoanFee/PayLoanFee).
		/// </summary>
		public void AddLoan(int money, int month_fee)
		{
			// Overwrites any earlier remainder rather than adding to it; CanLoan reports whether
			// one is still outstanding.
			_rest_loan = money;
			_month_loan = month_fee;
			IncreaseMoney(money);
		}

		// 本月还款
		public int GetLoanFee()
		{
			// The last installment is whatever remains. Example: a loan of 2500 at 1000 a month
			// pays 1000, 1000, then 500.
			return _rest_loan >= _month_loan ? _month_loan : _rest_loan;
		}

		// 还款记账（资金已随账单扣除）
		public void PayLoanFee()
		{
			// Relies on GetLoanFee, so it must run once per paid bill. After the last installment,
			// rest reaches 0 and the monthly fee is cleared, which lets CanLoan succeed again.
			_rest_loan -= GetLoanFee();
			if (_rest_loan == 0)
				_month_loan = 0;
		}

		// 某月的生活费：学习天数 × 学生数 × 生活费标准
		public int GetLiveFee(int month)
		{
			int fee = 0;
			// Each grade_days entry pairs a grade with its study days that month. Example: 20 days
			// × 300 students × LiveFee 10 gives 60000 for that grade.
			foreach (var val in ConfManager.Instance.SchoolMonths[month].grade_days)
				fee += val.Value * _student_info.GradeCount(val.Key, true) * ConfManager.Instance.SchoolParams["LiveFee"];
			return fee;
		}

		private void OnDayChange()
		{
			// Every sub-info finishes its day step, in _info_list order, before any growth is
			// calculated.
			foreach (CommonInfo info in _info_list)
				info.DayChange();
			// Growth runs only while teaching. StudentInfo's day reset comes first, then the four
			// student growth steps, then teacher growth.
			if (_teach) {
				_student_info.ResetDayInfo();
				_student_info.CalcStudyGrow();
				_student_info.CalcQualtGrow();
				_student_info.CalcEmotnGrow();
				_student_info.CalcSkillGrow();
				_teacher_info.CalcTeachGrow();
			}
		}

		// 名望的回溯年限随时间变化，所以每月重算
		private void OnMonthChange()
		{
			foreach (CommonInfo info in _info_list)
				info.MonthChange();
			// Recomputed after every sub-info has done its monthly work. The prestige and level
			// events can fire here.
			CalcPrestige();
		}

		/// <summary>
		/// Clears only the school's own scalars. Name, prestige, level and the sub-infos are
		/// handled by the Init methods.
		/// </summary>
		private void Reset()
		{
			_money = 0;
			_area = 0;
			_repute = 0;
			_student_feel = 0;
			_teacher_feel = 0;
			_organise_feel = 0;
			_rest_loan = 0;
			_month_loan = 0;
			_teach = false;
			_break = false;
			_guide = false;
			_expend_flag = false;
		}

		// 新游戏
		public void Init(string name)
		{
			_name = name;
			// Init leaves the name untouched, so it survives the reset. The name event fires only
			// after the whole state is ready.
			Init();
			if (OnNameChange != null) OnNameChange(_name);
		}

		public override void Init()
		{
			Reset();
			foreach (CommonInfo info in _info_list)
				info.Init();
			// As in Init(table), prestige and level are set directly without firing events.
			_prestige = SumPrestige();
			_level = ConfManager.Instance.GetSchoolLevel(_prestige).level;
		}

		public override void Init(Hashtable table)
		{
			Reset();
			// A null table starts a fresh game state and keeps the current name.
			if (table == null) {
				Init();
				return;
			}
			// A missing key keeps the value Reset just set, not the value from before the load.
			// The name, which Reset skips, keeps its previous value.
			_name = !table.ContainsKey("name") ? _name : table["name"].ToString();
			// Money is saved as a string (see Pack), and long.Parse reads it back at full range.
			_money = !table.ContainsKey("money") ? _money : long.Parse(table["money"].ToString());
			_area = !table.ContainsKey("area") ? _area : int.Parse(table["area"].ToString());
			_repute = !table.ContainsKey("repute") ? _repute : int.Parse(table["repute"].ToString());
			_student_feel = !table.ContainsKey("stu_feel") ? _student_feel : int.Parse(table["stu_feel"].ToString());
			_teacher_feel = !table.ContainsKey("tea_feel") ? _teacher_feel : int.Parse(table["tea_feel"].ToString());
			_organise_feel = !table.ContainsKey("org_feel") ? _organise_feel : int.Parse(table["org_feel"].ToString());
			_rest_loan = !table.ContainsKey("rest_loan") ? _rest_loan : int.Parse(table["rest_loan"].ToString());
			_month_loan = !table.ContainsKey("month_loan") ? _month_loan : int.Parse(table["month_loan"].ToString());
			// Flags are saved with bool.ToString, which bool.Parse reads back.
			_teach = !table.ContainsKey("teach") ? _teach : bool.Parse(table["teach"].ToString());
			_break = !table.ContainsKey("break") ? _break : bool.Parse(table["break"].ToString());
			_guide = !table.ContainsKey("guide") ? _guide : bool.Parse(table["guide"].ToString());
			_expend_flag = !table.ContainsKey("expend") ? _expend_flag : bool.Parse(table["expend"].ToString());
			// The as cast gives null when a key is missing or holds something other than a
			// Hashtable.
			_teacher_info.Init(table["teacher"] as Hashtable);
			// StudentInfo.Init(null) would keep the old medals and stories.
			if (table["student"] is Hashtable)
				_student_info.Init(table["student"] as Hashtable);
			else
				_student_info.Init();
			_hardware_info.Init(table["hardware"] as Hashtable);
			_policy_info.Init(table["policy"] as Hashtable);
			_thing_info.Init(table["thing"] as Hashtable);
			_enroll_info.Init(table["enroll"] as Hashtable);
			_course_info.Init(table["course"] as Hashtable);
			_activity_info.Init(table["activity"] as Hashtable);
			_corpor_info.Init(table["corpor"] as Hashtable);
			// Prestige and level are derived, so they are recomputed here without events.
			_prestige = SumPrestige();
			_level = ConfManager.Instance.GetSchoolLevel(_prestige).level;
		}

		public override Hashtable Pack()
		{
			Hashtable table = new Hashtable();
			table["name"] = _name;
			// Money is the only number written as a string.
			table["money"] = _money.ToString();
			table["area"] = _area;
			table["repute"] = _repute;
			table["stu_feel"] = _student_feel;
			table["tea_feel"] = _teacher_feel;
			table["org_feel"] = _organise_feel;
			table["rest_loan"] = _rest_loan;
			table["month_loan"] = _month_loan;
			table["teach"] = _teach.ToString();
			table["break"] = _break.ToString();
			table["guide"] = _guide.ToString();
			table["expend"] = _expend_flag.ToString();
			table["teacher"] = _teacher_info.Pack();
			table["student"] = _student_info.Pack();
			table["hardware"] = _hardware_info.Pack();
			table["policy"] = _policy_info.Pack();
			table["thing"] = _thing_info.Pack();
			table["enroll"] = _enroll_info.Pack();
			table["course"] = _course_info.Pack();
			table["activity"] = _activity_info.Pack();
			table["corpor"] = _corpor_info.Pack();
			return table;
		}
	}
}
