/*
 * Tracks a school's students as grade slots 0 to 3 in `_cur_grade_dict`, plus graduated grades,
 * medals, stories and accumulated skill points. `EnterEnroll` opens slot 0. `EnterNewYear` moves
 * every slot up by one, sends slot 3 into history and recomputes `_his_qualt`. The daily
 * `Calc*Grow` methods apply `SchoolInfo` effects only to slots above 0 whose `HTestData.State` is
 * Normal. The score and prestige methods add up results over both history and current grades.
 * `Pack` and `Init(Hashtable)` mirror each other's keys, and `TeacherData` and `EmployData` use
 * the same two-way scheme for teacher birth years and timed hires.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using HeadMaster.Base;
using HeadMaster.Conf;

namespace HeadMaster.Data {
	//学生信息，不包含基础班级
	public class StudentInfo : CommonInfo {
		//以前历次政审考成绩总和
		private int _his_qualt = 0;
		//故事cd
		private int _story_cd = 0;
		//奖牌数据
		private MedalData _medal_data;
		//故事数据
		private StoryData _story_data;
		//技校学习技能数据
		private Dictionary<int, int> _skill_dict;
		//当前班级
		private Dictionary<int, GradeInfo> _cur_grade_dict;
		//历史班级
		private Dictionary<int, GradeInfo> _his_grade_dict;

		/// <summary>
		/// Only creates empty containers; `Init` or `Init(Hashtable)` clears and fills them
		/// afterwards.
		/// </summary>
		public StudentInfo(SchoolInfo school) : base(school) {
			_medal_data = new MedalData();
			_story_data = new StoryData();
			_skill_dict = new Dictionary<int, int>();
			_cur_grade_dict = new Dictionary<int, GradeInfo>();
			_his_grade_dict = new Dictionary<int, GradeInfo>();
		}

		/// <summary>
		/// Raised through `DoChangeEvent` with `TotalCount1` after a successful `AppendStudent` or
		/// `RemoveStudent`, and on `RefreshCount`; `ChangeStudent` keeps the head count and does
		/// not raise it.
		/// </summary>
		public event ChangeEvent OnCountChange;

		//奖牌数据
		public MedalData MedalData { get { return this._medal_data; } }
		//故事数据
		public StoryData StoryData { get { return this._story_data; } }
		//历史班级
		public Dictionary<int, GradeInfo> HisDict { get { return this._his_grade_dict; } }
		//在校生人数
		public int TotalCount {
			// Includes slots whose test state is Over, unlike `TotalCount1`.
			get {
				int t = 0;
				foreach (GradeInfo val in _cur_grade_dict.Values)
					t += val.TotalCount;
				return t;
			}
		}
		//总政审报名人数
		public int TotalCount1 {
			get {
				int t = 0;
				foreach (GradeInfo val in _cur_grade_dict.Values) {
					if (val.HTestData.State == HTestState.Over)
						continue;
					t += val.TotalCount;
				}
				return t;
			}
		}
		//预计本年毕业生人数
		public int ExpectCount {
			// While `EnrollFlag` is set, slot 0 adds `PlanCount` instead of its real head count;
			// with the flag clear, slot 0 falls to the else branch like any other slot. For
			// example, plan 50 plus non-Over slots of 40 and 45 gives 135.
			get {
				int t = 0;
				foreach (var val in _cur_grade_dict) {
					if ((val.Key == 0) && (_school_info.EnrollInfo.EnrollFlag))
						t += _school_info.EnrollInfo.PlanCount;
					else if (val.Value.HTestData.State != HTestState.Over)
						t += val.Value.TotalCount;
				}
				return t;
			}
		}

		//当前心情值
		public float TotalEmotn {
			get {
				// Returns the mood of the first non-Over grade that dictionary enumeration yields,
				// not a sum or an average; with no such grade the result is 0.
				foreach (GradeInfo val in _cur_grade_dict.Values) {
					if (val.HTestData.State != HTestState.Over) {
						return val.GetEmotnPoint();
					}
				}
				return 0.0f;
			}
		}

		//故事是否冷却结束
		public bool CanStory() {
			return _story_cd == 0;
		}
		//处理故事cd
		public void StoryHandle() {
			// Sets the cooldown that `Dayhandle` counts down to 0, at which point `CanStory` is
			// true again.
			_story_cd = ConfManager.Instance.Random(
				ConfManager.Instance.SchoolParams["StoryCDMin"], ConfManager.Instance.SchoolParams["StoryCDMax"] + 1);
		}

		//获取学校学习的技能点
		public int GetSkill(int skill) {
			if (_skill_dict.ContainsKey(skill))
				return _skill_dict[skill];
			return 0;
		}
		//增加学习的技能点
		public void AddSkill(int skill, int count) {
			// Points accumulate per skill id; a negative count lowers the stored value.
			if (_skill_dict.ContainsKey(skill))
				_skill_dict[skill] = _skill_dict[skill] + count;
			else
				_skill_dict[skill] = count;
		}
		//增加八维
		public void AddValue(int type, int value) {
			// `StudentPress` is accepted but ignored; the other three kinds reach only grades
			// above slot 0 whose state is Normal.
			switch ((ValueType)type) {
				case ValueType.StudentPress:
					break;
				case ValueType.StudentQualt:
					foreach (KeyValuePair<int, GradeInfo> keyValue in _cur_grade_dict) {
						if ((keyValue.Value.HTestData.State == HTestState.Normal) && (keyValue.Key > 0))
							keyValue.Value.UpdQualtPoint(value, false);
					}
					break;
				case ValueType.StudentEmotn:
					foreach (KeyValuePair<int, GradeInfo> keyValue in _cur_grade_dict) {
						if ((keyValue.Value.HTestData.State == HTestState.Normal) && (keyValue.Key > 0))
							keyValue.Value.UpdEmotnPoint(value, false);
					}
					break;
				case ValueType.StudentStudy:
					foreach (KeyValuePair<int, GradeInfo> keyValue in _cur_grade_dict) {
						if ((keyValue.Value.HTestData.State == HTestState.Normal) && (keyValue.Key > 0))
							keyValue.Value.UpdStudyPoint(value, false);
					}
					break;
			}
		}

		//获得八维
		public long GetValue(int type, int grade= -1, int level = -1) {
			// Returns 0 for an unknown type or a missing grade; with the default `grade` of -1,
			// `GetGradeInfo` finds no slot unless key -1 exists.
			switch ((ValueType)type) {
				case ValueType.StudentPress:
					break;
				case ValueType.StudentQualt: {
						GradeInfo info = GetGradeInfo(grade);
						if (info != null) {
							int total_day = 0;
							int day = _school_info.TimeManager.CurrentDay;
							StudentGrade grade_conf = ConfManager.Instance.StudentGrades[grade];
							SchoolMonth month_conf = ConfManager.Instance.SchoolMonths[_school_info.TimeManager.CurrentMonth];
							// Elapsed days are `start_day` plus `study_day` plus the smaller of
							// `grade_days[grade]` and today. The point total is then scaled up to
							// the grade's full `total_day`.
							total_day = grade_conf.start_day + month_conf.study_day;
							if (month_conf.grade_days[grade] < day)
								total_day += month_conf.grade_days[grade];
							else
								total_day += day;
							// Example: `start_day` 30, `study_day` 20, `grade_days` 15, day 10
							// gives 60 days; with 120 points and `total_day` 180 this returns 120
							// / 60 * 180 = 360.
							return (long)(info.GetQualtPoint() / total_day * grade_conf.total_day);
						}
					}
					break;
				case ValueType.StudentEmotn: {
						GradeInfo info = GetGradeInfo(grade);
						if (info != null)
							return (long)info.GetEmotnPoint();
					}
					break;
				case ValueType.StudentStudy: {
						GradeInfo info = GetGradeInfo(grade);
						if (info != null) {
							int total_day = 0;
							int day = _school_info.TimeManager.CurrentDay;
							StudentGrade grade_conf = ConfManager.Instance.StudentGrades[grade];
							SchoolMonth month_conf = ConfManager.Instance.SchoolMonths[_school_info.TimeManager.CurrentMonth];
							total_day = grade_conf.start_day + month_conf.study_day;
							if (month_conf.grade_days[grade] < day)
								total_day += month_conf.grade_days[grade];
							else
								total_day += day;
							// Same projection as the Qualt case, applied to
							// `GetTotalStudy(level)`.
							return (long)(info.GetTotalStudy(level) / total_day * grade_conf.total_day);
						}
					}
					break;
			}
			return 0;
		}
		//进入招生处理
		public void EnterEnroll() {
			// Replaces any existing slot 0 with a new grade built with the current year.
			_cur_grade_dict[0] = new GradeInfo(_school_info, _school_info.TimeManager.CurrentYear);
			_cur_grade_dict[0].Init();
		}
		//进入新年
		public void EnterNewYear() {
			GradeInfo info;
			//第三班变历史班级
			if (_cur_grade_dict.ContainsKey(3)) {
				info = _cur_grade_dict[3];
				_his_grade_dict[info.GradeIndex] = info;
				_cur_grade_dict.Remove(3);
			}
			//第二班变第三班
			if (_cur_grade_dict.ContainsKey(2)) {
				info = _cur_grade_dict[2];
				_cur_grade_dict[3] = info;
				_cur_grade_dict.Remove(2);
			}
			//第一班变第二班
			if (_cur_grade_dict.ContainsKey(1)) {
				info = _cur_grade_dict[1];
				_cur_grade_dict[2] = info;
				_cur_grade_dict.Remove(1);
			}
			//第0班变第一班
			if (_cur_grade_dict.ContainsKey(0)) {
				info = _cur_grade_dict[0];
				_cur_grade_dict[1] = info;
				_cur_grade_dict.Remove(0);
			}
			// The history just changed, so the cached total used by `GenerateStory` and
			// `GenerateDonate` is rebuilt here.
			_his_qualt = GetHisQualt();
		}
		//刷新人数
		public void RefreshCount() {
			DoChangeEvent(OnCountChange, TotalCount1);
		}


		//获得对应班级的班级数据
		public GradeInfo GetGradeInfo(int grade, bool flag = false) {
			if (!_cur_grade_dict.ContainsKey(grade))
				return null;
			if (!flag && (_cur_grade_dict[grade].HTestData.State == HTestState.Over))
				return null;
			return _cur_grade_dict[grade];
		}
		//获取某层次对应人数
		public int LevelCount(int level, bool flag = true) {
			int t = 0;
			foreach (GradeInfo val in _cur_grade_dict.Values) {
				if ((!flag) && (val.HTestData.State == HTestState.Over))
					continue;
				t += val.GetLevelCount(level);
			}
			return t;
		}
		//获取某班级总人数
		public int GradeCount(int grade, bool flag = true) {
			GradeInfo info = GetGradeInfo(grade, flag);
			if (info == null)
				return 0;
			return info.TotalCount;
		}
		//获取某班级某层次人数
		public int GradeLevelCount(int grade, int level, bool flag = true) {
			GradeInfo info = GetGradeInfo(grade, flag);
			if (info == null)
				return 0;
			return info.GetLevelCount(level);
		}
		//获取某班级某技能人数
		public int GradeSkillCount(int grade, int skill, bool flag = true) {
			GradeInfo info = GetGradeInfo(grade, flag);
			if (info == null)
				return 0;
			return info.GetSkillCount((StudentSkill)skill);
		}

		//生成政审成绩
		public void GenerateScore(int id, int year) {
			foreach (var keyValue in _cur_grade_dict) {
				if ((keyValue.Value.HTestData.State == HTestState.Normal) && (keyValue.Key > 0))
					keyValue.Value.GenerateScore(id, year, keyValue.Key);
			}
		}
		//生成技能成绩，返回成绩
		public int GenerateCtest(int grade, StudentCtest conf) {
			// Returns 0 when the grade has no students of this skill, or when no teacher of the
			// skill reaches the `TeacherSLevel` parameter.
			int skill_count = GradeSkillCount(grade, conf.skill);
			if (skill_count == 0)
				return 0;
			StudentCcalc ccalc_conf = ConfManager.Instance.StudentCcalcs[conf.id][grade];
			int admit_sum = _school_info.TeacherInfo.SubjectLevelCount(conf.skill, ConfManager.Instance.SchoolParams["TeacherSLevel"]);
			if (admit_sum == 0)
				return 0;
			int ctest_sum = 0;
			// Both bounds are teachers times rate divided by students, each capped at
			// `total_weight`. Example: 6 teachers, `up_rate` 50, `down_rate` 20 and 3 students
			// give 100 and 40; with `total_weight` 80 they become 80 and 40.
			int ctest_up = admit_sum * ccalc_conf.up_rate / skill_count;
			int ctest_down = admit_sum * ccalc_conf.down_rate / skill_count;
			ctest_up = ctest_up > ccalc_conf.total_weight ? ccalc_conf.total_weight : ctest_up;
			ctest_down = ctest_down > ccalc_conf.total_weight ? ccalc_conf.total_weight : ctest_down;
			if (ctest_up == ctest_down) {
				ctest_sum = skill_count * ctest_up / ccalc_conf.total_weight;
			} else {
				// A weight drawn between the two bounds is turned into a count of the grade's
				// skilled students.
				ctest_sum = skill_count * ConfManager.Instance.Random(ctest_down, ctest_up) / ccalc_conf.total_weight;
			}
			ctest_sum = ccalc_conf.max_count < ctest_sum ? ccalc_conf.max_count : ctest_sum;
			// Once the result reaches half of `max_count`, it is replaced by a new random draw
			// starting at `max_count / 2`.
			if (ctest_sum >= ccalc_conf.max_count / 2) {
				ctest_sum = ConfManager.Instance.Random(ccalc_conf.max_count / 2, ccalc_conf.max_count + 1);
			}
			return ctest_sum;
		}

		//生成奖牌
		public bool GenerateMedal(StudentMedal conf) {
			// Skill points held by the school plus history grades' skill counts, less `loop` for
			// each medal already held, form the progress toward the next medal.
			int total = GetSkill(conf.skill);
			foreach (var val in _his_grade_dict.Values) {
				total += val.GetSkillCount((StudentSkill)conf.skill);
			}
			int have_count = _medal_data.GetCount(conf.id);
			total -= have_count * conf.loop;

			if (total <= 0)
				return false;
			// Example: `loop` 10, total 25 and 2 medals held leave 5. That is below `loop`, so the
			// result is `5 > Random(0, total_weight)`.
			if (total >= conf.loop)
				return true;
			return total > ConfManager.Instance.Random(0, conf.total_weight);
		}
		//生成故事
		public int GenerateStory(int skill, List<StudentStory> confs) {
			int qualt = _his_qualt;
			int total = GetSkill(skill);
			int year = _school_info.TimeManager.CurrentYear;
			foreach (var val in _his_grade_dict.Values) {
				total += val.GetSkillCount((StudentSkill)skill);
			}
			// Each story already owned lowers both the skill budget (by `skill_down`) and the
			// Qualt budget (by `qualt_limit`) before candidates are checked.
			foreach (var conf in confs) {
				if (_story_data.IsExist(conf.id)) {
					total -= conf.skill_down;
					qualt -= conf.qualt_limit;
				}
			}
			List<StudentStory> lists = new List<StudentStory>();
			// A candidate must have started by this year, fit both remaining budgets and not be
			// owned yet; -1 means nothing qualified or the chance roll failed.
			foreach (var conf in confs) {
				if (conf.start_year > year)
					continue;
				if (conf.skill_down > total)
					continue;
				if (conf.qualt_limit > qualt)
					continue;
				if (_story_data.IsExist(conf.id))
					continue;
				lists.Add(conf);
			}
			if (lists.Count == 0)
				return -1;
			StudentStory story = lists[ConfManager.Instance.Random(0, lists.Count)];
			// At or above `skill_up` the chosen story is certain. Below it, the chance grows with
			// how far `total` exceeds `skill_down`, measured against a draw up to `skill_up`.
			if (story.skill_up <= total) {
				return story.id;
			} else {
				if (ConfManager.Instance.Random(0, story.skill_up) < (total - story.skill_down)) {
					return story.id;
				}
			}
			return -1;
		}

		//生成捐赠
		public int GenerateDonate() {
			int qualt = _his_qualt;
			int total = _school_info.GetMoney(1);
			// The first `SchoolQualts` band containing `_his_qualt` decides the ratio; if no band
			// matches, the whole amount is returned.
			foreach (var val in ConfManager.Instance.SchoolQualts) {
				if ((qualt >= val.down_limit) && (qualt <= val.up_limit)) {
					long value = total;
					// Dividing before multiplying truncates in whole hundreds: 12345 / 100 = 123,
					// and 123 times a `wish_ratio` of 20 gives 2460. The `long` keeps the product
					// from overflowing `int`.
					value = value / 100 * val.wish_ratio;
					return (int)value;
				}
			}
			return total;
		}


		//计算学校会考得分
		public int CalcHtestScore() {
			int first = GetTotalFirst();
			int score = first * ConfManager.Instance.SchoolParams["FirstScore"];
			foreach (var val in ConfManager.Instance.StudentAdmits) {
				// The division by 100 is done per admit level, so each level's remainder is
				// dropped on its own.
				score += (GetTotalAdmit(val.level) * val.per_score) / 100;
			}
			return score;
		}
		//计算学校技能比赛得分
		public int CalcCtestScore() {
			int total = 0;
			foreach (var val in ConfManager.Instance.StudentCtests) {
				// Keys of `StudentCtests` are the ids counted by `GetTotalCtest`.
				total += (GetTotalCtest(val.Key) * val.Value.score);
			}
			return total;
		}
		//计算学生精彩分数
		public int CalcNotableScore() {
			int total = 0;
			foreach (var val in ConfManager.Instance.StudentMedals) {
				total += (MedalData.GetCount(val.Key) * val.Value.score );
			}
			foreach (var val in ConfManager.Instance.StudentStorys) {
				if (StoryData.IsExist(val.Key))
					total += val.Value.score;
			}
			return total;
		}
		//计算学校会考的声望
		public int CalcHtestPrestige() {
			int total = 0;
			// Unlike `CalcHtestScore`, only history grades within `year_limit` count, and the sum
			// is capped at `max`.
			PrestigeRadio result = ConfManager.Instance.PrestigeRadio2s[(int)PrestigeType.Hightest];
			foreach (var val in ConfManager.Instance.StudentAdmits) {
				total += (GetTotalAdmit(val.level, result.year_limit) * val.per_prestige) / 100;
			}
			int first = GetTotalFirst(result.year_limit);
			total += first * ConfManager.Instance.SchoolParams["FirstPrestige"];
			if (total > result.max)
				total = result.max;
			return total;
		}
		//计算技能比赛的声望
		public int CalcCtestPrestige() {
			int total = 0;
			PrestigeRadio result = ConfManager.Instance.PrestigeRadio2s[(int)PrestigeType.Contest];
			foreach (var val in ConfManager.Instance.StudentCtests) {
				total += (GetTotalCtest(val.Key, result.year_limit) * val.Value.prestige);
			}
			if (total > result.max)
				total = result.max;
			return total;
		}
		//计算学生精彩声望
		public int CalcNotablePrestige() {
			int total = 0;
			PrestigeRadio result = ConfManager.Instance.PrestigeRadio2s[(int)PrestigeType.Notable];
			foreach (var val in ConfManager.Instance.StudentMedals) {
				total += (MedalData.GetCount(val.Key) * val.Value.prestige);
			}
			foreach (var val in ConfManager.Instance.StudentStorys) {
				if (StoryData.IsExist(val.Key))
					total += val.Value.prestige;
			}
			if (total > result.max)
				total = result.max;
			return total;
		}

		//重置每日数据
		public void ResetDayInfo() {
			foreach (var val in _cur_grade_dict.Values) {
				val.ResetDayInfo();
			}
		}
		//清空心情
		public void ResetEmotion() {
			foreach (var info in _cur_grade_dict.Values) {
				info.SetEmotnPoint(0);
			}
		}
		//削减心情
		public void ReduceEmotion(int percent) {
			foreach (var info in _cur_grade_dict.Values) {
				float value = info.GetEmotnPoint();
				if (value > 0)
					info.SetEmotnPoint((value *(100-percent))/100);
			}
		}
		//计算开发成绩成长
		public void CalcStudyGrow() {
			float total = 0;
			float init_value = 0;
			// Slot 0 and grades not in the Normal test state are skipped.
			foreach (var info in _cur_grade_dict) {
				if ((info.Key == 0) || (info.Value.HTestData.State != HTestState.Normal))
					continue;
				total = 0;
				init_value = _school_info.GetEffect(info.Key, (int)EffectType.StudyGrow0R);
				for (EffectType type = EffectType.StudyTime0; type <= EffectType.StudyTime9; type++) {
					// Effect types whose enum value is above 200 also add a bonus effect stored at
					// their value plus 10000; every term is divided by 700.
					if ((int)type > 200) {
						total += (init_value + _school_info.GetEffect(info.Key, (int)type + 10000)) * _school_info.GetEffect(info.Key, (int)type) / 700;
					} else {
						total += init_value * _school_info.GetEffect(info.Key, (int)type) / 700;
					}
				}
				info.Value.UpdStudyPoint(total, true);
			}
		}
		//计算技能学习成长
		public void CalcSkillGrow() {
			int index = 0;
			float total = 0;
			float base1 = 0;
			float base2 = 0;
			foreach (var info in _cur_grade_dict) {
				if ((info.Key == 0) || (info.Value.HTestData.State != HTestState.Normal))
					continue;
				base1 = _school_info.GetEffect(info.Key, (int)EffectType.SkillTime0);
				base2 = _school_info.GetEffect(info.Key, (int)EffectType.SkillGrow0R);
				for (EffectType type = EffectType.SkillTime1; type <= EffectType.SkillTime15; type++) {
					// The last two digits of the enum value pick the skill index that receives the
					// growth.
					index = (int)type % 100;
					// Both the time effect and the grow rate get their base and bonus parts added
					// before they are multiplied.
					total = (base2 + _school_info.GetEffect(info.Key, (int)type + 10000)) * (_school_info.GetEffect(info.Key, (int)type) + base1) / 700;
					info.Value.UpdSkillPoint(index, total);
				}
			}
		}
		//计算政审成绩成长
		public void CalcQualtGrow() {
			foreach (var info in _cur_grade_dict) {
				// The effect is read before the skip test, so it is also read for slot 0 and for
				// grades that are not Normal.
				float total = _school_info.GetEffect(info.Key, (int)EffectType.StudentQualt);
				if ((info.Key == 0) || (info.Value.HTestData.State != HTestState.Normal))
					continue;
				info.Value.UpdQualtPoint(total, true);
			}
		}
		//计算心情成长
		public void CalcEmotnGrow() {
			float init_value = 0;
			StudentGrade grade_conf;
			foreach (var info in _cur_grade_dict) {
				if ((info.Key == 0) || (info.Value.HTestData.State != HTestState.Normal))
					continue;
				grade_conf = ConfManager.Instance.StudentGrades[info.Key];
				// Example: a press effect of 70 with a press rate of 0 gives 70 * 1 / 7 = 10. With
				// a `press_point` of 5, growth is (10 - 5) / 10 = 0.5; a grade `press_point` above
				// the adjusted press makes the growth negative.
				init_value = _school_info.GetEffect(info.Key, (int)EffectType.StudentPress) * (1 + _school_info.GetEffect(info.Key, (int)EffectType.StudentPressR) / 100) / 7;
				float total = (init_value - grade_conf.press_point) / 10;
				info.Value.UpdEmotnPoint(total,true);
			}
		}

		//增加学生
		public bool AppendStudent(int grade, int level, StudentSkill skill, int count = 1) {
			// A zero or negative count, or a missing slot, returns false without raising
			// `OnCountChange`.
			if (count <= 0)
				return false;
			if (!_cur_grade_dict.ContainsKey(grade))
				return false;
			bool flag = _cur_grade_dict[grade].AppendStudent(level, skill, count);
			if (flag)
				DoChangeEvent(OnCountChange, TotalCount1);
			return flag;
		}
		//减少学生
		public bool RemoveStudent(int grade, int level, StudentSkill skill, int count = 1) {
			if (count <= 0)
				return false;
			if (!_cur_grade_dict.ContainsKey(grade))
				return false;
			bool flag = _cur_grade_dict[grade].RemoveStudent(level, skill, count);
			if (flag)
				DoChangeEvent(OnCountChange, TotalCount1);
			return flag;
		}
		//更改学生技能
		public bool ChangeStudent(int grade, int level, StudentSkill src_skill, StudentSkill tar_skill, int count = 1) {
			// Moving students between equal skills is rejected as a no-op.
			if ((count <= 0) || (src_skill == tar_skill))
				return false;
			if (!_cur_grade_dict.ContainsKey(grade))
				return false;
			return _cur_grade_dict[grade].ChangeStudent(level, src_skill, tar_skill, count);
		}
		//获取历史及当前首位总数
		public int GetTotalFirst(int year_limit = -1) {
			int total = 0;
			int now = _school_info.TimeManager.CurrentYear;
			foreach (var val in _his_grade_dict.Values) {
				// A history grade is skipped when `now - GradeIndex` exceeds a non-negative
				// `year_limit`. With now 10, `GradeIndex` 7 and limit 2, the gap of 3 excludes it;
				// current grades are always counted.
				if ((year_limit >= 0) && (year_limit < now - val.GradeIndex))
					continue;
				if (val.HTestData.First)
					total++;
			}
			foreach (var val in _cur_grade_dict.Values) {
				if (val.HTestData.First)
					total++;
			}
			return total;
		}
		//获取历史及当前院校总数
		public int GetTotalUniv(int id, int year_limit = -1) {
			int total = 0;
			int now = _school_info.TimeManager.CurrentYear;
			foreach (var val in _his_grade_dict.Values) {
				if ((year_limit >= 0) && (year_limit < now - val.GradeIndex))
					continue;
				if (val.HTestData.UnivDict.ContainsKey(id))
					total += val.HTestData.UnivDict[id];
			}
			foreach (var val in _cur_grade_dict.Values) {
				if (val.HTestData.UnivDict.ContainsKey(id))
					total += val.HTestData.UnivDict[id];
			}
			return total;
		}
		//获取历史及当前层次总数
		public int GetTotalAdmit(int level, int year_limit = -1) {
			int total = 0;
			int now = _school_info.TimeManager.CurrentYear;
			foreach (var val in _his_grade_dict.Values) {
				if ((year_limit >= 0) && (year_limit < now - val.GradeIndex))
					continue;
				if (val.HTestData.AdmitDict.ContainsKey(level))
					total += val.HTestData.AdmitDict[level];
			}
			foreach (var val in _cur_grade_dict.Values) {
				if (val.HTestData.AdmitDict.ContainsKey(level))
					total += val.HTestData.AdmitDict[level];
			}
			return total;
		}
		//获取历史及当前技能数目
		public int GetTotalCtest(int id, int year_limit = -1) {
			int total = 0;
			int now = _school_info.TimeManager.CurrentYear;
			foreach (var val in _his_grade_dict.Values) {
				if ((year_limit >= 0) && (year_limit < now - val.GradeIndex))
					continue;
				// Same year filter as `GetTotalFirst`; each grade contributes its `CTestData`
				// count for the id.
				total += val.CTestData.GetCount(id);
			}
			foreach (var val in _cur_grade_dict.Values) {
				total += val.CTestData.GetCount(id);
			}
			return total;
		}

		//获取历史班级政审合计
		protected int GetHisQualt() {
			// Adds each history grade's Qualt points, plus each university's `quality_limit` times
			// the number admitted there, truncated to `int` at the end.
			float total = 0;
			foreach (var val in _his_grade_dict.Values) {
				total += val.GetQualtPoint();
				foreach (var val1 in val.HTestData.UnivDict) {
					total += ConfManager.Instance.StudentUnivs[val1.Key].quality_limit* val1.Value;
				}
			}
			return (int)total;
		}
		//天处理
		protected override void Dayhandle() {
			// Stops at 0, the value `CanStory` checks.
			if (_story_cd > 0)
				_story_cd--;
		}
		//清空
		void Reset() {
			// Shared by both `Init` overloads so that loading never merges into earlier state.
			_his_qualt = 0;
			_story_cd = 0;
			_skill_dict.Clear();
			_cur_grade_dict.Clear();
			_his_grade_dict.Clear();
		}
		//用于初始化
		public override void Init() {
			Reset();
			_medal_data.Init();
			_story_data.Init();
		}
		//初始化
		public override void Init(Hashtable table) {
			Reset();
			if (table == null)
				return;
			_medal_data.Init(table["medal"] as Hashtable);
			_story_data.Init(table["story"] as Hashtable);
			// Grade keys below are parsed from strings because `Pack` writes them with `ToString`.
			// `_his_qualt` is not stored but rebuilt at the end of this method.
			_story_cd = !table.ContainsKey("story_cd") ? _story_cd : int.Parse(table["story_cd"].ToString());
			//处理当前班级
			if (table.ContainsKey("curdict")) {
				GradeInfo info;
				foreach (DictionaryEntry val in table["curdict"] as Hashtable) {
					info = new GradeInfo(_school_info);
					info.Init(val.Value as Hashtable);
					_cur_grade_dict[int.Parse(val.Key.ToString())] = info;
				}
			}
			//处理历史班级
			if (table.ContainsKey("hisdict")) {
				GradeInfo info;
				// History entries are stored as a list and keyed again by their own `GradeIndex`.
				foreach (object val in table["hisdict"] as ArrayList) {
					info = new GradeInfo(_school_info);
					info.Init(val as Hashtable);
					_his_grade_dict[info.GradeIndex] = info;
				}
			}
			//处理技能
			if (table.ContainsKey("skills")) {
				HashCodeTool.Decode(table["skills"] as Hashtable, _skill_dict);
			}
			_his_qualt = GetHisQualt();
		}
		//打包
		public override Hashtable Pack() {
			ArrayList list = new ArrayList();
			Hashtable table = new Hashtable();
			Hashtable sub_table = new Hashtable();
			// Keys written here must match the names `Init(Hashtable)` reads.
			table["story_cd"] = _story_cd;//故事cd
			table["medal"] = _medal_data.Pack();//奖牌数据
			table["story"] = _story_data.Pack();//故事数据
			//处理当前班级
			foreach (var val in _cur_grade_dict) {
				sub_table[val.Key.ToString()] = val.Value.Pack();
			}
			//处理历史班级
			foreach (var val in _his_grade_dict.Values) {
				list.Add(val.Pack());
			}
			table["curdict"] = sub_table;
			table["hisdict"] = list;
			//处理技能
			table["skills"] = HashCodeTool.Encode(_skill_dict);
			return table;
		}
	}
	//教师数据
	public class TeacherData : CommonInfo {
		//数目
		private int _count;
		//层次
		private int _level;
		//科目
		private int _subject;
		//出生年份
		private List<int> _births;

		public TeacherData(SchoolInfo school) : base(school) {
			_level = 0;
			_count = 0;
			_subject = 0;
			_births = new List<int>();
		}

		public TeacherData(SchoolInfo school, int level, int subject) : base(school) {
			_level = level;
			_count = 0;
			_subject = subject;
			_births = new List<int>();
		}

		//数目
		public int Count { get { return _count; } }
		//层次
		public int Level { get { return _level; } }
		//科目
		public int Subject { get { return _subject; } }

		//扩充出生年份
		public void Append(int birth) {
			// Keeps `_births` in ascending order: inserting 6 into [3,5,8] gives [3,5,6,8]. An
			// equal value goes before existing ones, and a value larger than all is appended.
			int index = 0;
			for (; index < _births.Count; index++) {
				if (birth <= _births[index]) {
					_births.Insert(index, birth);
					break;
				}
			}
			if (index == _births.Count)
				_births.Add(birth);
			_count++;
		}
		//获取最年轻年龄
		public int GetAgeY() {
			if (_births.Count > 0)
				return _school_info.TimeManager.CurrentYear - _births[_births.Count - 1];
			return -1;
		}
		//获取最年老年龄
		public int GetAgeO() {
			if (_births.Count > 0)
				return _school_info.TimeManager.CurrentYear - _births[0];
			return -1;
		}
		//减少最年轻老师
		public int RemoveY() {
			// `_count` is reduced even when no birth year is stored, in which case -100 is
			// returned.
			_count--;
			if (_births.Count > 0) {
				int last = _births[_births.Count - 1];
				_births.RemoveAt(_births.Count - 1);
				return last;
			}
			return -100;
		}
		//减少最老老师
		public int RemoveO() {
			_count--;
			if (_births.Count > 0) {
				int first = _births[0];
				_births.RemoveAt(0);
				return first;
			}
			return -100;
		}

		//返回退休老师数量
		public int GetRetire(int year) {
			int total = 0;
			TeacherLevel level = ConfManager.Instance.TeacherLevels[_level];
			foreach (var val in _births) {
				// Counts birth years whose age in `year` has reached the level's `retire_age`.
				if ((year - val) >= level.retire_age)
					total++;
			}
			return total;
		}
		//退休老师
		public void Retire() {
			int total = GetRetire(_school_info.TimeManager.CurrentYear);
			if (total > 0) {
				_count -= total;
				// Removes the first `total` entries, so it relies on the ascending order kept by
				// `Append` to remove exactly the oldest teachers counted.
				_births.RemoveRange(0, total);
			}
		}
		//用于初始化
		public override void Init() { }
		//初始化
		public override void Init(Hashtable table) {
			if (table == null)
				return;
			_level = !table.ContainsKey("level") ? _level : int.Parse(table["level"].ToString());
			_count = !table.ContainsKey("count") ? _count : int.Parse(table["count"].ToString());
			_subject = !table.ContainsKey("subject") ? _subject : int.Parse(table["subject"].ToString());
			if (table.ContainsKey("births")) {
				HashCodeTool.Decode(table["births"] as ArrayList, _births);
			} else {
				// Without saved birth years, every teacher gets the year that makes them exactly
				// the level's `max_age` today, and `_count` sets how many copies are made.
				int birth = _school_info.TimeManager.CurrentYear - ConfManager.Instance.TeacherLevels[_level].max_age;
				for (int i = 0; i < _count; i++)
					_births.Add(birth);
			}
		}
		//打包
		public override Hashtable Pack() {
			Hashtable table = new Hashtable();
			table["level"] = _level;//层次
			table["count"] = _count;//数目
			table["subject"] = _subject;//科目
			table["births"] = HashCodeTool.Encode(_births);//出生年份
			return table;
		}
	}
	//雇员数据
	public class EmployData : BasicInfo {
		/// <summary>
		/// Id given to the constructor or loaded from the table; it is never changed after that.
		/// </summary>
		private int _id;
		/// <summary>
		/// Remaining hired days; `IsEmploy` is true while this is above 0.
		/// </summary>
		private int _days;
		/// <summary>
		/// Cooldown days; `CanEmploy` is true once it reaches 0.
		/// </summary>
		private int _cd;

		public EmployData() {
			_cd = 0;
			_id = 0;
			_days = 0;
		}

		public EmployData(int id, int days) {
			_cd = 0;
			_id = id;
			_days = days;
		}

		//id
		public int ID { get { return _id; } }
		//雇佣天数
		public int Days { get { return _days; } set { _days = value; } }
		//cd
		public int CD { get { return _cd; } set { _cd = value; } }

		//是否已雇佣
		public bool IsEmploy() {
			return _days > 0;
		}
		//是否冷却完成
		public bool CanEmploy() {
			return _cd == 0;
		}
		//刷新
		public bool RefreshDay() {
			// Returns true only on the call that brings `_days` from 1 to 0. The cooldown counts
			// down on its own timeline in the same call.
			bool flag = false;
			if (_days > 0) {
				_days--;
				if (_days == 0) {
					flag = true;
				}
			}
			if (_cd > 0)
				_cd--;
			return flag;
		}

		//用于初始化
		public override void Init() { }
		//初始化
		public override void Init(Hashtable table) {
			if (table == null)
				return;
			_id = !table.ContainsKey("id") ? _id : int.Parse(table["id"].ToString());
			_days = !table.ContainsKey("days") ? _days : int.Parse(table["days"].ToString());
			_cd = !table.ContainsKey("cd") ? _cd : int.Parse(table["cd"].ToString());
		}
		//打包
		public override Hashtable Pack() {
			Hashtable table = new Hashtable();
			table["id"] = _id;
			table["days"] = _days;
			table["cd"] = _cd;
			return table;
		}
	}
}
