using System;
using System.Collections;
using System.Collections.Generic;
using HeadMaster.Base;
using HeadMaster.Conf;

namespace HeadMaster.Data
{
	/// <summary>
	/// One intake class. Students are counted per (level, skill); study points are pooled per level
	/// (a promotion of n students uses up_limit * n of them), quality and mood per class.
	/// </summary>
	public class GradeInfo : CommonInfo
	{
		// 入学年份
		private int _grade_index;
		// 层次 -> 技能 -> 人数
		private Dictionary<int, Dictionary<int, int>> _student_dict;
		// 层次 -> 学习点
		private Dictionary<int, float> _study_dict;
		// 技能 -> 技能学习点
		private Dictionary<int, float> _skill_dict;
		// 政审点
		private float _qualt_point;
		// 心情
		private float _emotn_point;
		// 今天是否为本年级的学习日（每日重置）
		private bool _study_day;
		private HTestData _htest_data;
		private ScoreData _score_data;
		private CTestData _ctest_data;

		public GradeInfo(SchoolInfo school) : this(school, 0) { }

		public GradeInfo(SchoolInfo school, int year) : base(school)
		{
			_grade_index = year;
			_student_dict = new Dictionary<int, Dictionary<int, int>>();
			_study_dict = new Dictionary<int, float>();
			_skill_dict = new Dictionary<int, float>();
			_htest_data = new HTestData();
			_score_data = new ScoreData();
			_ctest_data = new CTestData();
		}

		// 入学年份
		public int GradeIndex { get { return _grade_index; } }
		public HTestData HTestData { get { return _htest_data; } }
		public ScoreData ScoreData { get { return _score_data; } }
		public CTestData CTestData { get { return _ctest_data; } }
		// 总人数
		public int TotalCount {
			get {
				int t = 0;
				foreach (Dictionary<int, int> skills in _student_dict.Values)
					foreach (int count in skills.Values)
						t += count;
				return t;
			}
		}

		public int GetLevelCount(int level)
		{
			int t = 0;
			if (_student_dict.ContainsKey(level))
				foreach (int count in _student_dict[level].Values)
					t += count;
			return t;
		}

		public int GetSkillCount(StudentSkill skill)
		{
			int t = 0;
			foreach (Dictionary<int, int> skills in _student_dict.Values)
				t += skills.ContainsKey((int)skill) ? skills[(int)skill] : 0;
			return t;
		}

		public int GetLevelSkill(int level, StudentSkill skill)
		{
			if (!_student_dict.ContainsKey(level) || !_student_dict[level].ContainsKey((int)skill))
				return 0;
			return _student_dict[level][(int)skill];
		}

		public bool AppendStudent(int level, StudentSkill skill, int count)
		{
			if (count <= 0)
				return false;
			if (!_student_dict.ContainsKey(level))
				_student_dict[level] = new Dictionary<int, int>();
			// An unknown skill (e.g. -1 from an incident without one) enters as no skill.
			int key = skill < StudentSkill.None ? (int)StudentSkill.None : (int)skill;
			_student_dict[level][key] = GetLevelSkill(level, (StudentSkill)key) + count;
			return true;
		}

		/// <summary>
		/// Removes up to count students; a skill below None takes them from any skill. Returns
		/// whether anyone was removed.
		/// </summary>
		public bool RemoveStudent(int level, StudentSkill skill, int count)
		{
			return TakeStudent(level, skill, count).Count > 0;
		}

		public bool ChangeStudent(int level, StudentSkill src_skill, StudentSkill tar_skill, int count)
		{
			if (GetLevelSkill(level, src_skill) < count)
				return false;
			TakeStudent(level, src_skill, count);
			return AppendStudent(level, tar_skill, count);
		}

		// 升降层次，技能保持不变
		public bool UpgradeStudent(int level, int next_level, StudentSkill skill, int count)
		{
			Dictionary<int, int> taken = TakeStudent(level, skill, count);
			foreach (var val in taken)
				AppendStudent(next_level, (StudentSkill)val.Key, val.Value);
			return taken.Count > 0;
		}

		// 取出学生，返回 技能 -> 人数
		private Dictionary<int, int> TakeStudent(int level, StudentSkill skill, int count)
		{
			Dictionary<int, int> taken = new Dictionary<int, int>();
			if (count <= 0 || !_student_dict.ContainsKey(level))
				return taken;
			Dictionary<int, int> skills = _student_dict[level];
			foreach (int key in new List<int>(skills.Keys)) {
				if (skill >= StudentSkill.None && key != (int)skill)
					continue;
				int n = Math.Min(count, skills[key]);
				if (n <= 0)
					continue;
				skills[key] -= n;
				taken[key] = n;
				count -= n;
			}
			return taken;
		}

		public float GetEmotnPoint() { return _emotn_point; }
		public void SetEmotnPoint(float value) { _emotn_point = value; }
		// flag为true表示每日成长，只在本年级的学习日生效
		public void UpdEmotnPoint(float value, bool flag)
		{
			if (!flag || _study_day)
				_emotn_point += value;
		}

		public float GetQualtPoint() { return _qualt_point; }
		public void UpdQualtPoint(float value, bool flag)
		{
			if (!flag || _study_day)
				_qualt_point += value;
		}

		// 某层次学习点，-1为全部
		public float GetTotalStudy(int level = -1)
		{
			if (level >= 0)
				return _study_dict.ContainsKey(level) ? _study_dict[level] : 0;
			float total = 0;
			foreach (float val in _study_dict.Values)
				total += val;
			return total;
		}

		// 每个学生获得value学习点
		public void UpdStudyPoint(float value, bool flag)
		{
			if (flag && !_study_day)
				return;
			foreach (int level in _student_dict.Keys)
				_study_dict[level] = GetTotalStudy(level) + value * GetLevelCount(level);
		}

		public void UseStudyPoint(int level, float value)
		{
			_study_dict[level] = GetTotalStudy(level) - value;
		}

		/// <summary>
		/// Skill points of the class; each time they reach the up_limit of a level that still has
		/// students without a skill, one of them learns the skill.
		/// </summary>
		public void UpdSkillPoint(int skill, float value)
		{
			if (!_study_day)
				return;
			_skill_dict[skill] = (_skill_dict.ContainsKey(skill) ? _skill_dict[skill] : 0) + value;
			foreach (int level in new List<int>(_student_dict.Keys)) {
				int cost = ConfManager.Instance.StudentLevels[level].up_limit;
				while (cost > 0 && _skill_dict[skill] >= cost && ChangeStudent(level, StudentSkill.None, (StudentSkill)skill, 1))
					_skill_dict[skill] -= cost;
			}
		}

		// 重置每日数据：今天是否为本年级的学习日
		public void ResetDayInfo()
		{
			_study_day = false;
			foreach (int grade in ConfManager.Instance.StudentGrades.Keys) {
				if (_school_info.StudentInfo.GetGradeInfo(grade, true) == this)
					_study_day = _school_info.TimeManager.CurrentDay <= ConfManager.Instance.SchoolMonths[_school_info.TimeManager.CurrentMonth].grade_days[grade];
			}
		}

		// 生成普通考试成绩
		public void GenerateScore(int id, int year, int grade)
		{
			_score_data.SetScore(id, RandomScores());
		}

		public void HighTestBegin()
		{
			_htest_data.State = HTestState.In;
		}

		public void HighTestEnd()
		{
			_htest_data.State = HTestState.Over;
		}

		/// <summary>
		/// Gaokao scores. The class has the top scorer when its best score falls in the highest
		/// StudentScore band.
		/// </summary>
		public void GenerateHTest()
		{
			_htest_data.SetScore(0, RandomScores());
			_htest_data.Year = _school_info.TimeManager.CurrentYear;
			StudentScore top = null;
			foreach (StudentScore conf in ConfManager.Instance.StudentScores)
				if (top == null || conf.down > top.down)
					top = conf;
			_htest_data.First = top != null && _htest_data.ScoreRank.Count > 0 && _htest_data.ScoreRank[0] >= top.down;
		}

		/// <summary>
		/// Admissions from the gaokao: the ranked scores go to the first university whose min_score
		/// they reach, and every score band to the first admission tier whose min_score its lower
		/// bound reaches.
		/// </summary>
		public void GenerateAdmit()
		{
			_htest_data.UnivDict.Clear();
			_htest_data.AdmitDict.Clear();
			foreach (int score in _htest_data.ScoreRank) {
				foreach (StudentUniv univ in ConfManager.Instance.StudentUnivs.Values) {
					if (score >= univ.min_score) {
						_htest_data.UnivDict[univ.id] = _htest_data.GetUniv(univ.id) + 1;
						break;
					}
				}
			}
			foreach (StudentScore band in ConfManager.Instance.StudentScores) {
				foreach (StudentAdmit admit in ConfManager.Instance.StudentAdmits) {
					if (band.down >= admit.min_score) {
						_htest_data.AdmitDict[admit.level] = _htest_data.GetAdmit(admit.level) + _htest_data.ScoreDict[band.id];
						break;
					}
				}
			}
		}

		/// <summary>
		/// One score per student, out of the highest band bound. A level's base rate falls 15 % per
		/// step below the top of its up_next chain; its study points per student (against up_limit)
		/// add up to 10 %, and each student varies from 85 % to 105 %.
		/// </summary>
		private List<int> RandomScores()
		{
			int max = 0;
			foreach (StudentScore conf in ConfManager.Instance.StudentScores)
				max = Math.Max(max, conf.up);
			List<int> scores = new List<int>();
			var levels = ConfManager.Instance.StudentLevels;
			foreach (int level in _student_dict.Keys) {
				int count = GetLevelCount(level);
				if (count == 0)
					continue;
				StudentLevel conf = levels[level];
				int depth = 0;
				for (StudentLevel up = conf; depth < levels.Count && up.up_next != up.level && levels.ContainsKey(up.up_next); depth++)
					up = levels[up.up_next];
				float rate = 0.8f - depth * 0.15f;
				if (conf.up_limit > 0)
					rate += 0.1f * Math.Min(1f, GetTotalStudy(level) / count / conf.up_limit);
				for (int i = 0; i < count; i++)
					scores.Add(Math.Max(0, Math.Min(max, (int)(max * rate * ConfManager.Instance.Random(85, 106) / 100))));
			}
			return scores;
		}

		private void Reset()
		{
			_student_dict.Clear();
			_study_dict.Clear();
			_skill_dict.Clear();
			_qualt_point = 0;
			_emotn_point = 0;
			_htest_data.Init();
			_score_data.Init();
			_ctest_data.Init();
		}

		public override void Init()
		{
			Reset();
		}

		public override void Init(Hashtable table)
		{
			Reset();
			if (table == null)
				return;
			_grade_index = !table.ContainsKey("index") ? _grade_index : int.Parse(table["index"].ToString());
			_qualt_point = !table.ContainsKey("qualt") ? _qualt_point : float.Parse(table["qualt"].ToString());
			_emotn_point = !table.ContainsKey("emotn") ? _emotn_point : float.Parse(table["emotn"].ToString());
			if (table.ContainsKey("students")) {
				foreach (DictionaryEntry val in table["students"] as Hashtable)
					_student_dict[int.Parse(val.Key.ToString())] = HashCodeTool.Decode(val.Value as Hashtable);
			}
			if (table.ContainsKey("study"))
				HashCodeTool.Decode(table["study"] as Hashtable, _study_dict);
			if (table.ContainsKey("skill"))
				HashCodeTool.Decode(table["skill"] as Hashtable, _skill_dict);
			_htest_data.Init(table["htest"] as Hashtable);
			_score_data.Init(table["score"] as Hashtable);
			_ctest_data.Init(table["ctest"] as Hashtable);
		}

		public override Hashtable Pack()
		{
			Hashtable table = new Hashtable();
			Hashtable students = new Hashtable();
			foreach (var val in _student_dict)
				students[val.Key.ToString()] = HashCodeTool.Encode(val.Value);
			table["index"] = _grade_index;
			table["qualt"] = _qualt_point.ToString();
			table["emotn"] = _emotn_point.ToString();
			table["students"] = students;
			table["study"] = HashCodeTool.Encode(_study_dict);
			table["skill"] = HashCodeTool.Encode(_skill_dict);
			table["htest"] = _htest_data.Pack();
			table["score"] = _score_data.Pack();
			table["ctest"] = _ctest_data.Pack();
			return table;
		}
	}
}
