/*
 * Each work pass scans every configured thing item. Items whose ThingData.RefreshDay returns true
 * are resolved through CalcResult. The rest pass filters on school level, teaching mode, an active
 * KeepDay and money, and then may roll to appear. CalcAppear branches on the item's id category,
 * checks a school value against the configured appear bands and makes a percent roll. On a hit it
 * writes keep and result days plus arguments into the ThingData and queues a "ThingAppear" event.
 * CalcResult makes a weighted roll keyed by item id and the stored "handle" argument, and queues a
 * "ThingResult" event.
 */
namespace HeadMaster.Event
{
    using System.Collections.Generic;
    using HeadMaster.Data;
    using HeadMaster.Conf;
    /// <summary>
    /// 环境事件触发器. 
    /// </summary>
    public class ThingCalcTrigger : CommonTrigger {
		public ThingCalcTrigger(SchoolInfo school, IEventManager manager) : base(school, manager) {
		}
		protected override void OnWork() {
			ThingData data;
			// Once one item has appeared, flag stops further appear rolls for this pass, but the
			// loop keeps running so later items are still refreshed and resolved.
			bool flag = false;
			ThingInfo info = _school_info.ThingInfo;
			foreach (ThingItem item_conf in ConfManager.Instance.ThingItems.Values) {
				data = info.GetThing(item_conf.id);
				// RefreshDay is called before any filter, so every configured item is refreshed on
				// every pass whatever its level, money or teach settings.
				if (data.RefreshDay()) {
					CalcResult(item_conf, data);
					continue;
				}
				if (item_conf.level_limit > _school_info.Level) {
					continue;
				}
				// A negative teach_flag allows the item only when Teach is false, a positive one
				// only when Teach is true, and zero allows it in both cases.
				if (item_conf.teach_flag < 0 && _school_info.Teach) {
					continue;
				}
				if (item_conf.teach_flag > 0 && !_school_info.Teach) {
					continue;
				}
				// A positive KeepDay means this thing is already active, so it cannot appear again
				// until that count is no longer positive.
				if (data.KeepDay > 0) {
					continue;
				}
				// Money must strictly exceed use_money: with use_money 500 and Money 500 the item
				// is skipped.
				if (item_conf.use_money >= _school_info.Money) {
					continue;
				}
				if (flag == false) {
					if (CalcAppear(item_conf, data)) {
						flag = true;
					}
				}
			}
		}
		/// <summary>
		/// Returns true with level -1 when count is not positive. With a negative have_flag it
		/// picks any configured level without checking students. Otherwise only levels whose
		/// GetLevelSkill result strictly exceeds count are kept, and it returns false if none
		/// qualify.
		/// </summary>
		private bool RandStudentLv(GradeInfo info, ThingItem conf, out int level, out int skill) {
			skill = conf.skill;
			if (conf.count <= 0) {
				level = -1;
				return true;
			}
			if (conf.have_flag < 0) {
				level = conf.levels[ConfManager.Instance.Random(0, conf.levels.Count)];
				return true;
			}
			HeadMaster.Data.StudentSkill sk = (HeadMaster.Data.StudentSkill)skill;
			List<int> list = new List<int>();
			foreach (int tl in conf.levels) {
				if (info.GetLevelSkill(tl, sk) > conf.count) {
					list.Add(tl);
				}
			}
			if (list.Count == 0) {
				level = -1;
				return false;
			}
			level = list[ConfManager.Instance.Random(0, list.Count)];
			return true;
		}
		/// <summary>
		/// The first hit wins: levels in configured order, each tried against subjects in the
		/// random order returned by RandomSubjectList, taking the first pair whose
		/// SubjectLevelCount exceeds count.
		/// </summary>
		private bool RandTeacherLv(TeacherInfo info, ThingItem conf, out int level, out int subject) {
			if (conf.count <= 0) {
				level = -1;
				subject = -1;
				return true;
			}
			if (conf.have_flag < 0) {
				level = conf.levels[ConfManager.Instance.Random(0, conf.levels.Count)];
				subject = RandTeacherSub();
				return true;
			}
			List<int> list = ConfManager.Instance.RandomSubjectList();
			foreach (int tl in conf.levels) {
				foreach (int sl in list) {
					if (info.SubjectLevelCount(sl, tl) > conf.count) {
						level = tl;
						subject = sl;
						return true;
					}
				}
			}
			level = -1;
			subject = -1;
			return false;
		}
		/// <summary>
		/// Weighted subject pick. Subjects failing CheckTeacher get 100 times their weight.
		/// Example: weights 10 and 10 with only the first passing gives 10 and 1000, sum 1010. An
		/// index of 0–9 picks the first subject and 10–1009 the second. If the walk ends without a
		/// pick, subject 1 is returned.
		/// </summary>
		private int RandTeacherSub() {
			int sum = 0;
			int weight;
			List<TeachSubject> list = new List<TeachSubject>();
			Dictionary<int, int> dic_weight = new Dictionary<int, int>();
			foreach (var teach in ConfManager.Instance.TeachSubjects.Values) {
				list.Add(teach);
				if (_school_info.TeacherInfo.CheckTeacher(teach.id)) {
					weight = teach.weight;
				} else {
					weight = teach.weight * 100;
				}
				sum += weight;
				dic_weight[teach.id] = weight;
			}
			int index = ConfManager.Instance.Random(0, sum);
			foreach (var teach in list) {
				if (index < dic_weight[teach.id]) {
					return teach.id;
				} else {
					index -= dic_weight[teach.id];
				}
			}
			return 1;
		}
		/// <summary>
		/// The birth year is the current year minus a random age for the level. A negative level,
		/// meaning no teacher level was chosen, yields 0.
		/// </summary>
		private int RandTeacherBth(int level) {
			if (level < 0) {
				return 0;
			}
			return _school_info.TimeManager.CurrentYear - ConfManager.Instance.RandomTeacherAge(level);
		}
		/// <summary>
		/// 返回true继续剔除策划配表. 
		/// StudentGrade需要遍历所有年级. 
		/// </summary>
		protected virtual bool CalcAppear(ThingItem item_conf, ThingData data) {
			int tid, level, count;
			List<ThingAppear> apps = ConfManager.Instance.ThingAppears[item_conf.id];
			// The category is the id's hundreds part, so for example item id 305 takes case 3.
			switch (item_conf.id / 100) {
				case 1://学生. 
					List<int> list = ConfManager.Instance.RandomGradeList();
					GradeInfo grade_info;
					// Grades are tried in random order. Missing grades, and grades whose HTest
					// state is not Normal, are skipped.
					foreach (var grade in list) {
						// GetGradeInfo is called with false and may return null, which skips that
						// grade.
						if ((grade_info = _school_info.StudentInfo.GetGradeInfo(grade, false)) != null) {
							if (grade_info.HTestData.State == HTestState.Normal) {
								if (RandStudentLv(grade_info, item_conf, out level, out tid)) {
									// Only the student case passes grade and level to GetValue;
									// the other cases pass -1 for both.
									int value = (int)_school_info.GetValue(item_conf.limit_type, grade, level);
									foreach (ThingAppear app in apps) {
										// Bands are inclusive at both ends. A band that matches
										// but fails its roll falls through to later matching
										// bands, so overlapping bands give extra chances.
										if (app.down_limit <= value && app.up_limit >= value) {
											if (ConfManager.Instance.Random(0, 100) < app.rate) {
												data.Args["grade"] = grade;
												data.Args["level"] = level;
												data.Args["skill"] = tid;
												data.Args["count"] = item_conf.count;
												// The KeepDay written here is what OnWork's KeepDay
												// check reads on later passes to keep this item from
												// reappearing.
												data.KeepDay = ConfManager.Instance.Random(app.keep_down, app.keep_up + 1);
												data.ResultDay = ConfManager.Instance.Random(app.result_down, app.result_up + 1);
												
												// The event carries the same arguments stored in
												// data.Args, plus the item id, so the pending thing
												// and the announced event agree.
												var info = _event_manager.AllocEvent();
												info._name = "ThingAppear";
												info._args["id"] = item_conf.id;
												info._args["grade"] = grade;
												info._args["level"] = level;
												info._args["skill"] = tid;
												info._args["count"] = item_conf.count;
												_event_manager.AppendEvent(info);
												return true;
											}
										}
									}
								}
							}
						}
					}
					break;
				case 2://教师. 
					// If no teacher level and subject qualify, the teacher case ends without any
					// appear roll.
					if (RandTeacherLv(_school_info.TeacherInfo, item_conf, out level, out tid)) {
						int birth = RandTeacherBth(level);
						count = (int)_school_info.GetValue(item_conf.limit_type, -1, -1);
						foreach (ThingAppear app in apps) {
							if (app.down_limit <= count && app.up_limit >= count) {
								if (ConfManager.Instance.Random(0, 100) < app.rate) {
									data.Args["level"] = level;
									data.Args["subject"] = tid;
									data.Args["count"] = item_conf.count;
									data.Args["birth"] = birth;
									data.KeepDay = ConfManager.Instance.Random(app.keep_down, app.keep_up + 1);
									data.ResultDay = ConfManager.Instance.Random(app.result_down, app.result_up + 1);
									
									var info = _event_manager.AllocEvent();
									info._name = "ThingAppear";
									info._args["id"] = item_conf.id;
									info._args["level"] = level;
									info._args["subject"] = tid;
									info._args["count"] = item_conf.count;
									info._args["birth"] = birth;
									_event_manager.AppendEvent(info);
									return true;
								}
							}
						}
					}
					break;
				case 3://校风
					count = (int)_school_info.GetValue(item_conf.limit_type, -1, -1);
					foreach (ThingAppear app in apps) {
						if (app.down_limit <= count && app.up_limit >= count) {
							if (ConfManager.Instance.Random(0, 100) < app.rate) {
								data.KeepDay = ConfManager.Instance.Random(app.keep_down, app.keep_up + 1);
								data.ResultDay = ConfManager.Instance.Random(app.result_down, app.result_up + 1);
								
								var info = _event_manager.AllocEvent();
								info._name = "ThingAppear";
								info._args["id"] = item_conf.id;
								_event_manager.AppendEvent(info);
								return true;
							}
						}
					}
					break;
				case 4://硬件. 
					// A negative hkind accepts aging on any hardware; otherwise only the given
					// kind counts. With no aging, it returns false before any roll.
					if (item_conf.hkind < 0) {
						if (!_school_info.HardwareInfo.HaveAging()) {
							return false;
						}
					} else {
						if (!_school_info.HardwareInfo.HaveAging(item_conf.hkind)) {
							return false;
						}
					}
					count = (int)_school_info.GetValue(item_conf.limit_type, -1, -1);
					foreach (ThingAppear app in apps) {
						if (app.down_limit <= count && app.up_limit >= count) {
							if (ConfManager.Instance.Random(0, 100) < app.rate) {
								data.KeepDay = ConfManager.Instance.Random(app.keep_down, app.keep_up + 1);
								data.ResultDay = ConfManager.Instance.Random(app.result_down, app.result_up + 1);
								
								var info = _event_manager.AllocEvent();
								info._name = "ThingAppear";
								info._args["id"] = item_conf.id;
								_event_manager.AppendEvent(info);
								return true;
							}
						}
					}
					break;
				case 5://招生. 
					count = (int)_school_info.GetValue(item_conf.limit_type, -1, -1);
					foreach (ThingAppear app in apps) {
						if (app.down_limit <= count && app.up_limit >= count) {
							if (ConfManager.Instance.Random(0, 100) < app.rate) {
								data.KeepDay = ConfManager.Instance.Random(app.keep_down, app.keep_up + 1);
								data.ResultDay = ConfManager.Instance.Random(app.result_down, app.result_up + 1);
								var info = _event_manager.AllocEvent();
								info._name = "ThingAppear";
								info._args["id"] = item_conf.id;
								_event_manager.AppendEvent(info);
								return true;
							}
						}
					}
					break;
				case 6://课程. 
					count = (int)_school_info.GetValue(item_conf.limit_type, -1, -1);
					foreach (ThingAppear app in apps) {
						if (app.down_limit <= count && app.up_limit >= count) {
							if (ConfManager.Instance.Random(0, 100) < app.rate) {
								data.KeepDay = ConfManager.Instance.Random(app.keep_down, app.keep_up + 1);
								data.ResultDay = ConfManager.Instance.Random(app.result_down, app.result_up + 1);
								var info = _event_manager.AllocEvent();
								info._name = "ThingAppear";
								info._args["id"] = item_conf.id;
								_event_manager.AppendEvent(info);
								return true;
							}
						}
					}
					break;
			}
			return false;
		}
		
		protected virtual bool CalcResult(ThingItem item_conf, ThingData data) {
			// The player's choice is read from Args["handle"] through ToString and int.Parse. When
			// the key is absent, -1 is used, so result tables need a -1 entry for unhandled
			// things.
			int handle = !data.Args.ContainsKey("handle") ? -1 : int.Parse(data.Args["handle"].ToString());
			if (!ConfManager.Instance.ThingResult2s.ContainsKey(item_conf.id)) {
				return false;
			}
			if (!ConfManager.Instance.ThingResult2s[item_conf.id].ContainsKey(handle)) {
				return false;
			}
			List<ThingResult> list = ConfManager.Instance.ThingResult2s[item_conf.id][handle];
			// Cumulative weighted pick over a 0–99 roll. With weights 30 and 50, a roll of 45
			// becomes 15 after the first entry and picks the second. If the weights sum below 100,
			// the remaining chance queues no event and returns false.
			int value = ConfManager.Instance.Random(0, 100);
			foreach (ThingResult result in list) {
				if (value < result.weight) {
					var info = _event_manager.AllocEvent();
					info._name = "ThingResult";
					info._args["rid"] = result.rid;
					_event_manager.AppendEvent(info);
					return true;
				} else {
					value -= result.weight;
				}
			}
			return false;
		}
		protected override bool OnCheck() {
			return true;
		}
	}
}
