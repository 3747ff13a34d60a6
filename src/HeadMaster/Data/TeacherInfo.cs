/*
 * Keeps the school's teacher roster and hiring state. Teachers are grouped into one TeacherData
 * per level and subject pair. Each group sits in a flat list and is also indexed
 * level-then-subject and subject-then-level, and every add, remove or upgrade path keeps those
 * three views pointing at the same objects. Calls that change counts raise OnCountChange with the
 * new total and ask the school to recompute prestige. CalcTeachGrow accumulates per-subject
 * growth, Dayhandle counts down hiring entries, and MonthHandle warns when teaching capacity falls
 * below the course expectation. Init or Init(Hashtable) must run first, since Reset seeds the
 * growth keys that the growth accessors index directly.
 */
using System.Collections;
using System.Collections.Generic;
using HeadMaster.Conf;
using HeadMaster.Base;

namespace HeadMaster.Data
{
	public class TeacherInfo : CommonInfo
	{
		#region 字段

		// 教师列表
		private List<TeacherData> _teacher_list;
		// 教师成长
		private Dictionary<int, float> _grow_dict;
		// 招聘字典
		private Dictionary<int, EmployData> _employ_dict;
		// 年级人数字典
		private Dictionary<int, Dictionary<int, TeacherData>> _level_dict;
		// 科目人数字典
		private Dictionary<int, Dictionary<int, TeacherData>> _subject_dict;
		
		#endregion

		// 构造函数
		public TeacherInfo(SchoolInfo school) : base(school)
		{
			// TotalCount, TotalWage, RetireHandle and Pack walk this list, while the two nested
			// dictionaries only index the same TeacherData objects, so each new group must be
			// added to all three.
			_teacher_list = new List<TeacherData>();
			_grow_dict = new Dictionary<int, float>();
			_employ_dict = new Dictionary<int, EmployData>();
			_level_dict = new Dictionary<int, Dictionary<int, TeacherData>>();
			_subject_dict = new Dictionary<int, Dictionary<int, TeacherData>>();
		}

		#region 事件

		// 招聘结束
		public event ChangeEvent OnEmployStop;
		// 教师数量变化
		public event ChangeEvent OnCountChange;
		// 开课提示
		public event PromptEvent OnTeacherPrompt;

		#endregion

		#region 属性

		// 教师总数
		public int TotalCount 
		{
			get 
			{
				int count = 0;
				// Sums head counts over all groups; e.g. groups of 3 and 5 teachers give 8.
				foreach (TeacherData data in _teacher_list)
				{
					count += data.Count;
				}
				return count;
			}
		}

		#endregion
		
		// 是否已招聘
		public bool IsEmploy(int id)
		{
			// Unknown ids count as not employed instead of throwing; CanEmploy and StopEmploy
			// guard the same way.
			if (!_employ_dict.ContainsKey(id)) return false;
			return _employ_dict[id].IsEmploy();
		}
		
		// 是否可签约
		public bool CanEmploy(int id)
		{
			if (!_employ_dict.ContainsKey(id)) return false;
			return _employ_dict[id].CanEmploy();
		}
		public bool CanEmploy(EmployType type) { return CanEmploy((int)type); }
		
		// 终止招聘
		public void StopEmploy(int id)
		{
			if (!_employ_dict.ContainsKey(id)) return;
			EmployData data = _employ_dict[id];
			// Zeroing both Days and CD ends the recruitment, and the event is raised even if the
			// entry was already inactive.
			data.Days = 0;
			data.CD = 0;
			DoChangeEvent(OnEmployStop, id);
		}
		
		// 开始招聘
		public void StartEmploy(int id)
		{
			// The configuration entry supplies the recruitment length; starting again on an
			// existing id reuses its EmployData, resetting Days to the configured length and
			// clearing CD.
			EmployItem item = ConfManager.Instance.EmployItems[id];
			
			if (!_employ_dict.ContainsKey(id))
			{
				EmployData data = new EmployData(id, item.day);
				_employ_dict[item.id] = data;
			}
			else
			{
				EmployData data = _employ_dict[id];
				data.Days = item.day;
				data.CD = 0;
			}
		}
		
		// 处理教师(雇佣的教师签约成功)
		public void HandleEmploy(int id)
		{
			if (!_employ_dict.ContainsKey(id)) return;
			
			EmployItem item = ConfManager.Instance.EmployItems[id];
			EmployData data = _employ_dict[id];

			// After a signing, CD is drawn from ConfManager.Random with bounds mincd and maxcd +
			// 1, the same +1 upper-bound pattern used for teacher ages in Init.
			data.CD = ConfManager.Instance.Random(item.mincd, item.maxcd + 1);
		}

		// 获取科目成长
		public float GetTeachGrow(int subject)
		{
			// Indexes directly, so a subject without a seeded key throws KeyNotFoundException;
			// Reset seeds one key per TeachTime effect subject, and UpdTeachGrow relies on the
			// same keys.
			return _grow_dict[subject];
		}
		
		// 设置科目成长
		public void SetTeachGrow(int subject, float value)
		{
			_grow_dict[subject] = value; 
		}
		
		// 更新成长
		public void UpdTeachGrow(int subject, float value)
		{
			_grow_dict[subject] += value;
		}

		// 获取年级科目主力教师年龄
		public int GetTeacherAgeY(int level, int subject)
		{
			// Returns -1 when the level, the subject group or any teacher in it is missing, so
			// callers must treat -1 as no teacher.
			if (!_level_dict.ContainsKey(level))
			{
				return -1;
			}
			
			if (!_level_dict[level].ContainsKey(subject))
			{
				return -1;
			}

			if (_level_dict[level][subject].Count <= 0)
			{
				return -1;
			}

			return _level_dict[level][subject].GetAgeY();
		}


		/// <summary>
		/// Same -1 guards as GetTeacherAgeY, then delegates to GetAgeO.
		/// </summary>
		public int GetTeacherAgeO(int level, int subject)
		{
			if (!_level_dict.ContainsKey(level))
			{
				return -1;
			}
			
			if (!_level_dict[level].ContainsKey(subject))
			{
				return -1;
			}

			if (_level_dict[level][subject].Count <= 0)
			{
				return -1;
			}

			return _level_dict[level][subject].GetAgeO();
		}



		// 添加教师, 返回 true:操作成功
		public bool AppendTeacher(int level, int subject, int birth)
		{
			// Inner dictionaries are created on demand so the pair can be indexed below.
			if (!_level_dict.ContainsKey(level))
			{
				_level_dict[level] = new Dictionary<int, TeacherData>();
			}

			if (!_subject_dict.ContainsKey(subject))
			{
				_subject_dict[subject] = new Dictionary<int, TeacherData>();
			}
			
			if (!_level_dict[level].ContainsKey(subject))
			{
				// First teacher for this level and subject: the new group goes into the list and
				// both indexes so all three views agree.
				TeacherData data = new TeacherData(_school_info, level, subject);
				data.Append(birth);
				
				_teacher_list.Add(data);
				_level_dict[level][subject] = data;
				_subject_dict[subject][level] = data;
			}
			else
			{
				_level_dict[level][subject].Append(birth);
			}
			
			// Raised after the change with the new total, then prestige is recomputed; this method
			// always returns true.
			DoChangeEvent(OnCountChange, TotalCount);
			_school_info.CalcPrestige();
			return true;
		}



		// 添加多个教师
		public bool AppendTeachers(int level, int subject, int count)
		{
			// A non-positive count changes nothing and reports failure.
			if (count <= 0)
			{
				return false;
			}

			if (!_level_dict.ContainsKey(level))
			{
				_level_dict[level] = new Dictionary<int, TeacherData>();
			}

			if (!_subject_dict.ContainsKey(subject))
			{
				_subject_dict[subject] = new Dictionary<int, TeacherData>();
			}

			TeacherData tdata;
			if (!_level_dict[level].ContainsKey(subject))
			{
				tdata = new TeacherData(_school_info, level, subject);
				
				_teacher_list.Add(tdata);
				_level_dict[level][subject] = tdata;
				_subject_dict[subject][level] = tdata;
			}
			else
			{
				tdata = _level_dict[level][subject];
			}
			
			for (int i = 0; i < count; ++i)
			{
				// Each birth year is the current year minus a random age for this level, so groups
				// store birth years rather than ages.
				tdata.Append(_school_info.TimeManager.CurrentYear - ConfManager.Instance.RandomTeacherAge(level));
			}
			
			DoChangeEvent(OnCountChange, TotalCount);
			_school_info.CalcPrestige();
			return true;
		}
		
		// 移除教师, 返回 true:操作成功，将年龄大的教师删除
		public bool RemoveTeacher(int level, int subject)
		{
			if (!_level_dict.ContainsKey(level))
			{
				return false;
			}
			
			if (!_level_dict[level].ContainsKey(subject))
			{
				return false;
			}

			if (_level_dict[level][subject].Count <= 0)
			{
				return false;
			}
			
			// The group stays in the list and both indexes even when this empties it.
			_level_dict[level][subject].RemoveO();
			
			DoChangeEvent(OnCountChange, TotalCount);
			_school_info.CalcPrestige();
			return true;
		}
		
		// 教师升级, 返回 true:操作成功，会将老教师换成新教师
		public bool UpgradeTeacher(int level, int next_level, int subject)
		{
			if (!_level_dict.ContainsKey(level))
			{
				return false;
			}
			
			if (!_level_dict[level].ContainsKey(subject))
			{
				return false;
			}

			if (_level_dict[level][subject].Count <= 0)
			{
				return false;
			}

			// The value RemoveO returns is passed on as the birth year of the teacher re-added at
			// next_level; AppendTeacher then raises the count event and recomputes prestige.
			int birth = _level_dict[level][subject].RemoveO();
			return AppendTeacher(next_level, subject, birth);
		}


		public bool UpgradeTeachers(int level, int next_level, int subject, int count)
		{
			if (count <= 0)
			{
				return false;
			}
			
			if (!_level_dict.ContainsKey(level))
			{
				return false;
			}
			
			if (!_level_dict[level].ContainsKey(subject))
			{
				return false;
			}
			
			TeacherData td = _level_dict[level][subject];

			// Checked before any change, so asking for more teachers than the group has leaves
			// everything untouched.
			if (td.Count < count)
			{
				return false;
			}
			
			if (!_level_dict.ContainsKey(next_level))
			{
				_level_dict[next_level] = new Dictionary<int, TeacherData>();
			}

			if (!_subject_dict.ContainsKey(subject))
			{
				_subject_dict[subject] = new Dictionary<int, TeacherData>();
			}
			
			TeacherData ntd;
			if (!_level_dict[next_level].ContainsKey(subject))
			{
				ntd = new TeacherData(_school_info, next_level, subject);
				
				_teacher_list.Add(ntd);
				_level_dict[next_level][subject] = ntd;
				_subject_dict[subject][next_level] = ntd;
			}
			else
			{
				ntd = _level_dict[next_level][subject];
			}
			
			for (int i = 0; i < count; ++i)
			{
				// Each value RemoveO returns is appended to the target group; the total head count
				// is unchanged, so only prestige is recomputed here.
				ntd.Append(td.RemoveO());
			}

			_school_info.CalcPrestige();
			return true;
		}

		// 开课前检查教师数量是否达到标准
		public bool CheckTeacher(int subject)
		{
			int count = 0;
			TeachSubject ts = ConfManager.Instance.TeachSubjects[subject];
			foreach (TeacherLevel tl in ConfManager.Instance.TeacherLevels.Values)
			{
				// Capacity is, per configured level, students per teacher times the subject's
				// student ratio times teachers at that level; e.g. 2 teachers with stu_count 30
				// and stu_ratio 1 give 60.
				count += tl.stu_count * ts.stu_ratio * SubjectLevelCount(ts.id, tl.level);
			}

			int expect = _school_info.CourseInfo.CourseExpect(ts.id);
			
			// A negative expectation disables the check; MonthHandle and SubjectTeachCount use the
			// same capacity formula.
			if (expect >= 0 && count < expect)
			{
				return false;
			}
			return true;
		}

		// 计算总工资
		public int TotalWage()
		{
			int sum = 0;

			foreach (TeacherData data in _teacher_list)
			{
				// Wage comes from the group's level configuration times its head count.
				sum += ConfManager.Instance.TeacherLevels[data.Level].wage * data.Count;
			}

			return sum;
		}

		// 计算综合评分
		public int CalcScore()
		{
			int score = 0;
			
			foreach (KeyValuePair<int, TeacherLevel> pair in ConfManager.Instance.TeacherLevels)
			{
				// LevelCount inserts an empty level index for configured levels that have no
				// teachers.
				score += LevelCount(pair.Key) * pair.Value.score;
			}
			
			return score;
		}

		// 计算声誉(学校档次)
		public int CalcPrestige()
		{
			int prestige = 0;

			PrestigeRadio pr = ConfManager.Instance.PrestigeRadio2s[(int)PrestigeType.Teacher];
			
			foreach (KeyValuePair<int, TeacherLevel> pair in ConfManager.Instance.TeacherLevels)
			{
				prestige += LevelCount(pair.Key) * pair.Value.prestige;
			}
			
			// Teacher prestige is capped at the configured max; e.g. 3 teachers worth 40 each give
			// 120, cut to 100 when max is 100.
			if (prestige > pr.max)
			{
				prestige = pr.max;
			}
			return prestige;
		}

		// 计算成长
		public void CalcTeachGrow()
		{
			float sum_before_radio;
			float grow_delta;
			float radio;
			int subject, count, total;
			// Base multiplier applied to every subject's growth, read with grade -1.
			float base_grow_radio = _school_info.GetEffect(-1, (int)EffectType.TeachGrow0R);

			TeachSubject ts;
			for (EffectType et = EffectType.TeachTime1; et <= EffectType.TeachTime15; ++et)
			{
				sum_before_radio = 0f;
				count = 0;
				// The subject id is the effect value modulo 100, the same mapping Reset uses to
				// seed _grow_dict, so the += below finds its key.
				subject = ((int)et) % 100;
				ts = ConfManager.Instance.TeachSubjects[subject];
				
				foreach (int grade in ConfManager.Instance.StudentGrades.Keys)
				{
					float cell = _school_info.GetEffect(grade, (int)et);
					// A grade with no effect adds no students, and a grade with no students adds
					// no effect, so both sums only include grades that have both.
					if (cell == 0f)
					{
						total = 0;
					}
					else
					{
						total = _school_info.StudentInfo.GradeCount(grade, true);
						if (total == 0)
						{
							cell = 0f;
						}
					}
					
					sum_before_radio += cell;
					count += total;
				}
				
				sum_before_radio = sum_before_radio / ts.tea_ratio;
				// Students divided by 200 per stu_ratio unit; e.g. 400 students and stu_ratio 1
				// give 2, capped at the subject's teacher count, and set to 1 when it ends at zero
				// or below, so a subject without teachers or students still grows at the unscaled
				// rate.
				radio = count / (200f * ts.stu_ratio);

				total = SubjectCount(subject);
				
				if (radio > total)
				{
					radio = total;
				}

				if (radio <= 0f)
				{
					radio = 1f;
				}
				
				// E.g. effect sum 70 after the tea_ratio division, radio 2 and base 1 give 70 * 2
				// * 1 / 70 = 2 added to the subject.
				grow_delta = sum_before_radio * radio * base_grow_radio / 70f;
				_grow_dict[subject] += grow_delta;
			}
		}

		// 获取效果值
		public float GetEffect(int id)
		{
			float val = 0f;

			int total = 0;
			int count = 0;
			// Each subject's teachers are spread over the school's students level by level,
			// weighting each level's effect by the share of students it covers.
			int stotal = _school_info.StudentInfo.TotalCount1;
			
			foreach (KeyValuePair<int, Dictionary<int, TeacherData>> pair in _subject_dict)
			{
				total = stotal;
				TeachSubject subject = ConfManager.Instance.TeachSubjects[pair.Key];
				foreach (TeacherLevel level in ConfManager.Instance.TeacherLevels.Values)
				{
					// Levels without teachers in this subject are skipped; levels are visited in
					// the enumeration order of the configured levels.
					if (!pair.Value.ContainsKey(level.level)) continue;
					TeacherData teacher = pair.Value[level.level];
					TeacherEffect te = level.TeacherEffects[teacher.Subject];

					count = level.stu_count * subject.stu_ratio * teacher.Count;
					
					// With no students, the first level found adds its whole effect and the
					// subject ends.
					if (total == 0)
					{
						val += te.GetEffect(id);
						break;
					}

					// A level covering the remaining students adds only that remaining share and
					// ends the subject; e.g. 100 students, a level covering 60 adds 60/100 of its
					// effect, then one covering 80 adds 40/100.
					if (count >= total)
					{
						val += te.GetEffect(id) * total / stotal;
						break;
					}
					
					val += te.GetEffect(id) * count / stotal;
					total -= count;
				}
			}

			return val;
		}

		// 年级人数
		public int LevelCount(int level)
		{
			int count = 0;
			// A missing level gets an empty index inserted, so this read grows _level_dict;
			// SubjectCount, the retire counts, LevelInfo and SubjectInfo do the same.
			if (!_level_dict.ContainsKey(level))
			{
				_level_dict[level] = new Dictionary<int, TeacherData>();
			}
			foreach (TeacherData data in _level_dict[level].Values)
			{
				count += data.Count;
			}
			return count;
		}

		// 科目人数
		public int SubjectCount(int subject)
		{
			int count = 0;
			if (!_subject_dict.ContainsKey(subject))
			{
				_subject_dict[subject] = new Dictionary<int, TeacherData>();
			}
			foreach (TeacherData data in _subject_dict[subject].Values)
			{
				count += data.Count;
			}
			return count;
		}

		// 科目退休人数
		public int RetireSCount(int subject, int year)
		{
			if (!_subject_dict.ContainsKey(subject))
			{
				_subject_dict[subject] = new Dictionary<int, TeacherData>();
			}
			
			int count = 0;
			foreach (TeacherData data in _subject_dict[subject].Values)
			{
				// Each group is asked for its retirements in the given year, and the results are
				// summed.
				count += data.GetRetire(year);
			}

			return count;
		}
		
		// 获取年级退休人数
		public int RetireLCount(int level)
		{
			if (!_level_dict.ContainsKey(level))
			{
				_level_dict[level] = new Dictionary<int, TeacherData>();
			}
			
			int count = 0;
			// Uses the current year from the school's time manager.
			int year = _school_info.TimeManager.CurrentYear;
			
			foreach (TeacherData data in _level_dict[level].Values)
			{
				count += data.GetRetire(year);
			}

			return count;
		}
		
		// 获取年级退休人数
		public int RetireLCount(int level, out Dictionary<int, int> subs)
		{
			subs = new Dictionary<int, int>();
			if (!_level_dict.ContainsKey(level))
			{
				_level_dict[level] = new Dictionary<int, TeacherData>();
			}
			
			int count = 0;
			int temp_count = 0;
			
			int year = _school_info.TimeManager.CurrentYear;
			foreach (TeacherData data in _level_dict[level].Values)
			{
				temp_count = data.GetRetire(year);
				// Only subjects with retirements get an entry in subs, so an absent key means
				// zero.
				if (temp_count > 0)
				{
					subs[data.Subject] = temp_count;
					count += temp_count;
				}
			}

			return count;
		}

		// 退休处理
		public void RetireHandle()
		{
			foreach (TeacherData data in _teacher_list)
			{
				// Retire runs on every group first, then one count event and one prestige
				// recomputation cover all the changes.
				data.Retire();
			}
			DoChangeEvent(OnCountChange, TotalCount);
			_school_info.CalcPrestige();
		}

		// 年级
		public Dictionary<int, TeacherData> LevelInfo(int level)
		{
			if (!_level_dict.ContainsKey(level))
			{
				_level_dict[level] = new Dictionary<int, TeacherData>();
			}
			// Returns the live index, so changes made by the caller alter this object's state.
			return _level_dict[level];
		}

		// 科目
		public Dictionary<int, TeacherData> SubjectInfo(int subject)
		{
			if (!_subject_dict.ContainsKey(subject))
			{
				_subject_dict[subject] = new Dictionary<int, TeacherData>();
			}
			return _subject_dict[subject];
		}
		
		public int SubjectLevelCount(int subject, int level)
		{
			// Unlike SubjectInfo, missing entries return 0 without inserting anything.
			if (!_subject_dict.ContainsKey(subject))
			{
				return 0;
			}

			if (!_subject_dict[subject].ContainsKey(level))
			{
				return 0;
			}

			return _subject_dict[subject][level].Count;
		}

		public int SubjectTeachCount(int subject)
		{
			// Returns the capacity CheckTeacher compares with the course expectation, or 0 if the
			// subject has no index.
			if (!_subject_dict.ContainsKey(subject))
			{
				return 0;
			}

			int count = 0;
			TeachSubject ts = ConfManager.Instance.TeachSubjects[subject];
			foreach (TeacherLevel tl in ConfManager.Instance.TeacherLevels.Values)
			{
				count += tl.stu_count * ts.stu_ratio * SubjectLevelCount(ts.id, tl.level);
			}
			return count;
		}

		#region 覆写方法

		// 每日触发
		protected override void Dayhandle()
		{
			foreach (EmployData data in _employ_dict.Values)
			{
				// RefreshDay returning true raises OnEmployStop for that entry's id.
				if (data.RefreshDay())
				{
					DoChangeEvent(OnEmployStop, data.ID);
				}
			}
		}
		
		// 每月触发
		protected override void MonthHandle()
		{
			int count = 0;
			int expect = 0;
			foreach (TeachSubject ts in ConfManager.Instance.TeachSubjects.Values)
			{
				count = 0;
				foreach (TeacherLevel tl in ConfManager.Instance.TeacherLevels.Values)
				{
					count += tl.stu_count * ts.stu_ratio * SubjectLevelCount(ts.id, tl.level);
				}

				expect = _school_info.CourseInfo.CourseExpect(ts.id);
				if (expect >= 0 && count < expect)
				{
					// One warning per subject whose capacity is below a non-negative expectation,
					// formatted with the subject name.
					DoPromptEvent(OnTeacherPrompt, string.Format(ConfManager.Instance.PromptKeys["TeacherWarn"], ts.name));
				}
			}
		}

		// 重置
		private void Reset()
		{
			// Clears all state, then seeds growth to 0 for each TeachTime subject so the growth
			// accessors and CalcTeachGrow can index those keys.
			_grow_dict.Clear();
			_employ_dict.Clear();
			_teacher_list.Clear();
			_level_dict.Clear();
			_subject_dict.Clear();
			
			for (EffectType et = EffectType.TeachTime1; et <= EffectType.TeachTime15; ++et)
			{
				_grow_dict[((int)et) % 100] = 0f;
			}
		}

		// 初始化
		public override void Init()
		{
			Reset();
			
			foreach (TeacherInit ti in ConfManager.Instance.TeacherInits)
			{
				TeacherLevel tl = ConfManager.Instance.TeacherLevels[ti.level];
				
				TeacherData data = new TeacherData(_school_info, ti.level, ti.subject);
				for (int i = 0; i < ti.count; ++i)
				{
					// Birth year is the current year minus a random age drawn with bounds min_age
					// and max_age + 1.
					data.Append(_school_info.TimeManager.CurrentYear - ConfManager.Instance.Random(tl.min_age, tl.max_age + 1));
				}
				
				_teacher_list.Add(data);
				
				if (!_level_dict.ContainsKey(data.Level))
				{
					_level_dict[data.Level] = new Dictionary<int, TeacherData>();
				}
				
				if (!_subject_dict.ContainsKey(data.Subject))
				{
					_subject_dict[data.Subject] = new Dictionary<int, TeacherData>();
				}

				_level_dict[data.Level][data.Subject] = data;
				_subject_dict[data.Subject][data.Level] = data;
			}
		}

		// 初始化
		public override void Init(Hashtable table)
		{
			Reset();
			
			// A null table leaves the freshly reset, empty state with growth seeded to zero.
			if (table == null) return;
			
			// 教师数据
			if (table.ContainsKey("teacher"))
			{
				ArrayList array = table["teacher"] as ArrayList;
				foreach (object o in array)
				{
					TeacherData data = new TeacherData(_school_info);
					// The group reads its own level and subject from the saved entry and is then
					// indexed under them, as in AppendTeacher.
					data.Init(o as Hashtable);
					
					_teacher_list.Add(data);
					
					if (!_level_dict.ContainsKey(data.Level))
					{
						_level_dict[data.Level] = new Dictionary<int, TeacherData>();
					}
					
					if (!_subject_dict.ContainsKey(data.Subject))
					{
						_subject_dict[data.Subject] = new Dictionary<int, TeacherData>();
					}

					_level_dict[data.Level][data.Subject] = data;
					_subject_dict[data.Subject][data.Level] = data;
				}
			}
			
			// 招聘数据
			if (table.ContainsKey("employ"))
			{
				ArrayList array = table["employ"] as ArrayList;
				foreach (object o in array)
				{
					EmployData data = new EmployData();
					data.Init(o as Hashtable);
					_employ_dict[data.ID] = data;
				}
			}

			// 成长数据
			if (table.ContainsKey("grow"))
			{
				// Decoded values overwrite the seeded keys; the key list is copied so values can
				// be reassigned while looping, and negative growth is clamped to 0.
				HashCodeTool.Decode(table["grow"] as Hashtable, _grow_dict);
				foreach (int key in new List<int>(_grow_dict.Keys))
				{
					if (_grow_dict[key] < 0)
					{
						_grow_dict[key] = 0;
					}
				}
			}
		}

		// 打包
		public override Hashtable Pack()
		{
			// Writes the same three keys Init(Hashtable) reads: teacher, employ and grow.
			Hashtable table = new Hashtable();

			// 打包 - 教师
			ArrayList array = new ArrayList();
			ArrayList employ_array = new ArrayList();
			
			foreach (TeacherData data in _teacher_list)
			{
				array.Add(data.Pack());
			}
			foreach (EmployData data in _employ_dict.Values)
			{
				employ_array.Add(data.Pack());
			}

			table["teacher"] = array;
			table["employ"] = employ_array;

			table["grow"] = HashCodeTool.Encode(_grow_dict);

			return table;
		}

		#endregion
	}
}
