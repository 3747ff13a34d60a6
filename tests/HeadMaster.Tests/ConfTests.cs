/*
 * Checks the configuration tables that ConfManager loads: each shipped JSON file becomes a
 * non-empty table, the keys, ids and ranges the game indexes are present, message templates take
 * no more placeholders than their callers pass, and the lookup and random helpers behave at their
 * edges. Each test starts from Conf(), which calls Init on the shared instance. The first test
 * shows that a second Init keeps the tables already loaded, so all the tests read one loaded set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using HeadMaster.Conf;
using Xunit;

namespace HeadMaster.Tests
{
	public class ConfTests
	{
		/// <summary>
		/// Init is called on every use; repeating it is harmless because loaded tables are kept, as
		/// the first test asserts.
		/// </summary>
		private static ConfManager Conf()
		{
			ConfManager.Instance.Init();
			return ConfManager.Instance;
		}

		[Fact]
		public void InitLoadsEveryShippedTableOnce()
		{
			ConfManager conf = Conf();
			object levels = conf.SchoolLevels;
			conf.Init();
			// The check is for the same reference, not equal content, so a second Init must not
			// rebuild the table.
			Assert.Same(levels, conf.SchoolLevels);

			// Every public instance field of ConfManager is taken as a table: a field that is not
			// an ICollection gives null here, and an empty one has Count 0, so either fails with
			// the field's name.
			foreach (FieldInfo field in typeof(ConfManager).GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				ICollection table = field.GetValue(conf) as ICollection;
				Assert.True(table != null && table.Count > 0, field.Name);
			}
			// 每个配置文件都有同名的表(或由它建立的索引表)
			foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources", "Conf"), "*.json"))
			{
				// The files are read from Resources/Conf under the test assembly's base directory,
				// so they must be present in the output folder for this loop to check anything.
				string name = Path.GetFileNameWithoutExtension(file);
				// HardwareLevels is the only file name allowed to have no field of its own name.
				Assert.True(typeof(ConfManager).GetField(name) != null || name == "HardwareLevels", name);
			}
		}

		[Fact]
		public void LiteralKeysExistWithNoMorePlaceholdersThanTheirCallers()
		{
			ConfManager conf = Conf();
			foreach (string key in new[] { "AreaInit", "BonusLimit", "BudgetMonth", "EnrollCount", "EnrollMin", "FirstPrestige",
				"FirstScore", "LiveFee", "MoneyInit", "RetireMonth", "StoryCDMin", "StudentSLevel", "StudentALevel", "TeachACount",
				"TeacherDifLimit", "TeacherHardware", "TeacherSLevel", "TeacherALevel", "TotalCourse" })
			{
				// Only the presence of these parameters is checked, not their values.
				Assert.True(conf.SchoolParams.ContainsKey(key), key);
			}

			// 缺了的键、占位符多于调用处参数的文本
			var wrong = new List<string>();
			// Format calls the text function inside the try, so a missing key
			// (KeyNotFoundException from the dictionary) is recorded the same way as a bad
			// template (FormatException), and every failure is collected for the single
			// Assert.Empty at the end.
			void Format(string key, Func<string> text, params object[] args)
			{
				// string.Format throws when a placeholder index is not below the argument count:
				// with three arguments, {0} to {2} pass (a null formats as empty) and {3} fails.
				// Fewer placeholders than arguments pass, which is why only a surplus is caught.
				try { string.Format(text(), args); }
				catch (Exception) { wrong.Add(key); }
			}
			// 键 = 调用处 string.Format 提供的参数个数 (0 = 原样显示或只读声音)
			var popups = new Dictionary<string, int> {
				{"ActiveAsk", 0}, {"ActiveHold", 0}, {"EnrollStart", 0}, {"EnrollWork", 3}, {"EnrollStop", 6}, {"Examine", 0},
				{"ExamineBonus", 2}, {"ExpendAdd", 2}, {"ExpendPay", 7}, {"ExpendWarn", 1}, {"FirstTeachStart", 14},
				{"FirstTeachStop", 2}, {"FirstTransferIn", 8}, {"FirstTransferOut", 7}, {"FixedSponsor", 3}, {"HighTestBegin", 7},
				{"HighTestBonus", 1}, {"HighTestElite", 3}, {"HighTestEnd", 2}, {"HighTestFirst", 4}, {"HighTestResult", 2},
				{"HighTestScore", 2}, {"HighTestSpread", 1}, {"LevelDown", 4}, {"LevelUp", 3}, {"MedalIssue", 1}, {"OrganBonus", 1},
				{"SecondTeachStart", 12}, {"SecondTeachStop", 2}, {"SecondTransferIn", 9}, {"SecondTransferOut", 8},
				{"StoryAppear", 1}, {"StudyDownWork", 1}, {"StudyUpWork", 1}, {"TeacherRecom", 3}, {"TeacherRetire", 5},
				{"ThingAppear", 0}, {"ThingResult", 0}, {"BuildAging", 1}, {"ContestBegin", 2}, {"ContestEnd", 3},
				{"IntiEmployStart", 0}, {"IntiEmployWork", 7}, {"IntiEmployStop", 0}, {"HeadEmployStart", 0}, {"HeadEmployWork", 7},
				{"HeadEmployStop", 0}, {"SelfEmployStart", 0}, {"SelfEmployWork", 7}, {"SelfEmployStop", 0},
				{"TrainEmployStart", 0}, {"TrainEmployWork", 7}, {"TrainEmployStop", 0} };
			foreach (var pair in popups)
			{
				// The new array is bound directly to the params parameter, so its length is the
				// argument count; a count of 0 gives an empty array, and then any placeholder
				// fails.
				Format(pair.Key, () => conf.PopupMsgs[pair.Key].content, new object[pair.Value]);
			}
			var prompts = new Dictionary<string, int> {
				{"BudgetBad", 2}, {"BudgetGood", 3}, {"DisableSponsor", 0}, {"HardwareWarn1", 1}, {"HardwareWarn2", 0},
				{"MoneyLess", 0}, {"PayError1", 0}, {"PayError2", 0}, {"PayError3", 0}, {"RankPrompt", 3}, {"RankShow", 1},
				{"SeekDesc", 2}, {"SeekError1", 0}, {"SponsorError1", 0}, {"SponsorError2", 0}, {"SponsorSelect", 4},
				{"TeachGrowLess", 1}, {"TeacherWarn", 1} };
			foreach (var pair in prompts)
			{
				Format(pair.Key, () => conf.PromptKeys[pair.Key], new object[pair.Value]);
			}
			var infos = new Dictionary<string, int> {
				{"HardwareAllRenew", 1}, {"HardwareDestroy", 3}, {"HardwareLess", 1}, {"HardwareRenew", 4}, {"HardwareUp", 4},
				{"LevelLimit", 1}, {"TeachLimit", 0}, {"TeacherFire", 4}, {"TeacherLess1", 1}, {"TeacherLess2", 2} };
			foreach (var pair in infos)
			{
				Format(pair.Key, () => conf.PromptInfos[pair.Key].content, new object[pair.Value]);
			}
			// 数据里引用的确认框键
			foreach (SchoolPolicy p in conf.SchoolPolicy2s.Values) Assert.True(conf.PromptInfos.ContainsKey(p.prompt), p.prompt);
			// Corporation prompts are formatted with two arguments, name and desc, so they may use
			// {0} and {1} only.
			foreach (SchoolCorpor c in conf.SchoolCorpors.Values) Format(c.prompt, () => conf.PromptInfos[c.prompt].content, c.name, c.desc);
			// A single value is wrapped by params into a one-element array, so these prompts may
			// use only {0}.
			foreach (EmployItem e in conf.EmployItems.Values) Format(e.prompt, () => conf.PromptInfos[e.prompt].content, e.cost);
			Assert.Empty(wrong);
		}

		[Fact]
		public void IdsAndRangesTheCodeIndexesAreCovered()
		{
			ConfManager conf = Conf();
			// Subject ids 1 to 15 must exist in every table listed; a missing id throws
			// KeyNotFoundException, which fails the test like an assertion.
			for (int s = 1; s <= 15; ++s)
			{
				// stu_ratio must be positive, while tea_ratio may be negative as long as it is not
				// zero.
				Assert.True(conf.TeachSubjects[s].stu_ratio > 0 && conf.TeachSubjects[s].tea_ratio != 0);
				foreach (TeacherLevel tl in conf.TeacherLevels.Values) Assert.True(tl.TeacherEffects.ContainsKey(s));
				foreach (int level in conf.SchoolLevels.Keys) Assert.True(conf.EmployTrains[level].ContainsKey(s));
			}
			for (int m = 1; m <= 12; ++m)
			{
				foreach (int g in conf.StudentGrades.Keys) Assert.True(conf.SchoolMonths[m].grade_days.ContainsKey(g));
			}
			// Order is compared as well as content, so the grade keys must come out as 1, 2, 3.
			Assert.Equal(new List<int> { 1, 2, 3 }, new List<int>(conf.StudentGrades.Keys));
			for (int k = 1; k <= 5; ++k) Assert.True(conf.PrestigeRadio2s.ContainsKey(k));
			// Employ items 1 to 4 must each carry their own id and a non-empty trigger.
			for (int id = 1; id <= 4; ++id) Assert.True(conf.EmployItems[id].id == id && conf.EmployItems[id].trigger != "");
			foreach (int level in conf.SchoolLevels.Keys)
			{
				// Every school level needs sponsor tiers 1, 2 and 3.
				for (int tier = 1; tier <= 3; ++tier) Assert.True(conf.SchoolSponsors[level].ContainsKey(tier));
				Assert.True(conf.TestBonuss.ContainsKey(level) && conf.HtestBonuss.ContainsKey(level) && conf.HtestSpreads.ContainsKey(level)
					&& conf.OrganBonuss.ContainsKey(level) && conf.EnrollCharges.ContainsKey(level));
				foreach (int s in conf.StudentLevels.Keys)
				{
					Assert.True(conf.SchoolLevels[level].charge_ratios.ContainsKey(s) && conf.SchoolLevels[level].choose_fees.ContainsKey(s));
				}
			}
			foreach (ThingItem item in conf.ThingItems.Values) Assert.True(conf.ThingAppears.ContainsKey(item.id));
			foreach (StudentCtest ct in conf.StudentCtests.Values)
			{
				foreach (int g in conf.StudentGrades.Keys) Assert.True(conf.StudentCcalcs[ct.id][g].total_weight > 0);
			}
			foreach (SchoolRepute r in conf.SchoolReputes) Assert.True(r.money_point > 0);
			// 教师等级: 每级的 up_next 紧排在它之前
			var levels = new List<TeacherLevel>(conf.TeacherLevels.Values);
			// Levels are walked in the order the dictionary yields them: the first must have
			// up_next -1 and each later one must name the level listed just before it; with levels
			// 1, 2, 3 in that order, up_next must read -1, 1, 2.
			for (int i = 0; i < levels.Count; ++i)
			{
				Assert.Equal(i == 0 ? -1 : levels[i - 1].level, levels[i].up_next);
				// A level with an up_next of 0 or more must have a positive cost.
				if (levels[i].up_next >= 0) Assert.True(levels[i].cost > 0);
			}
			// 一整个学年的每个季节都有日期
			foreach (string key in new[] { "Enroll", "FirstTeach", "SecondTeach" })
			{
				// Fixed triggers and point triggers are separate lists; each named key must appear
				// at least once in its own list.
				Assert.Contains(conf.TriggerFixeds, f => f.key == key);
			}
			foreach (string key in new[] { "ActiveDeal", "ContestFinal", "Examine", "ThingCalc", "ExpendAdd", "ExpendWarn", "ExpendPay",
				"BuildAging", "StoryAppear", "HighTestBegin", "HighTestScore", "HighTestResult", "HighTestEnd", "TeacherRetire",
				"FirstTransfer", "SecondTransfer", "FixedSponsor", "MedalIssue" })
			{
				Assert.Contains(conf.TriggerPoints, p => p.key == key);
			}
		}

		[Fact]
		public void BandLookupsTakeTheBandOfTheLowerBound()
		{
			ConfManager conf = Conf();
			List<SchoolRepute> bands = conf.SchoolReputes;
			// For each band from the second on, its lower bound gives that band and one point less
			// gives the band before it; so if band 1 starts at 100, GetSchoolRepute(100) is band 1
			// and GetSchoolRepute(99) is band 0.
			for (int i = 1; i < bands.Count; ++i)
			{
				Assert.Same(bands[i], conf.GetSchoolRepute(bands[i].repute));
				Assert.Same(bands[i - 1], conf.GetSchoolRepute(bands[i].repute - 1));
				// 本档上限即下一档下限
				Assert.Equal(bands[i].repute, bands[i - 1].spread_limit);
			}
			// Above every bound the last band is returned, and its spread_limit is 0 because no
			// band follows it.
			Assert.Same(bands[bands.Count - 1], conf.GetSchoolRepute(int.MaxValue));
			Assert.Equal(0, conf.GetSchoolRepute(int.MaxValue).spread_limit);

			// 低于第一档时取第一档, 不返回 null
			Assert.Same(conf.OrganiseFeels[0], conf.GetOrganiseFeel(int.MinValue));
			// GetSchoolLevel is checked at both ends: below every level gives level 1, and
			// int.MaxValue gives the highest key, which the loop below finds.
			Assert.Same(conf.SchoolLevels[1], conf.GetSchoolLevel(-1));
			int top = 0;
			foreach (int level in conf.SchoolLevels.Keys) top = Math.Max(top, level);
			Assert.Same(conf.SchoolLevels[top], conf.GetSchoolLevel(int.MaxValue));
		}

		[Fact]
		public void RandomExcludesTheUpperBoundAndReturnsMinOnAnEmptyRange()
		{
			ConfManager conf = Conf();
			// Random(min, max) works as the range [min, max): equal bounds, or max below min, give
			// min, as 3 for (3, 3) and 5 for (5, 2).
			Assert.Equal(3, conf.Random(3, 3));
			Assert.Equal(5, conf.Random(5, 2));
			var seen = new HashSet<int>();
			// 200 draws from [0, 2) must show both 0 and 1 and never 2; with even draws, one value
			// goes missing with a chance of only 2 × 0.5^200.
			for (int i = 0; i < 200; ++i) seen.Add(conf.Random(0, 2));
			Assert.Equal(new HashSet<int> { 0, 1 }, seen);

			int age = conf.RandomTeacherAge(1);
			Assert.InRange(age, conf.TeacherLevels[1].min_age, conf.TeacherLevels[1].max_age);
			var grades = conf.RandomGradeList();
			// Sorting makes the check independent of order: each list must hold every grade or
			// subject exactly once.
			grades.Sort();
			Assert.Equal(new List<int> { 1, 2, 3 }, grades);
			var subjects = conf.RandomSubjectList();
			subjects.Sort();
			Assert.Equal(new List<int>(conf.TeachSubjects.Keys), subjects);
		}

		[Fact]
		public void EnrollCountRisesWithLevelSpendAndReputeAndFallsWithFee()
		{
			ConfManager conf = Conf();
			// n is the baseline; each later call changes one argument: the first (1 to 2), the
			// third (20000 to 80000) and the fourth (100 to 600) must raise the count, while the
			// second (3000 to 6000) must lower it.
			int n = conf.CalcEnrollCount(1, 3000, 20000, 100);
			Assert.True(conf.CalcEnrollCount(2, 3000, 20000, 100) > n);
			Assert.True(conf.CalcEnrollCount(1, 3000, 80000, 100) > n);
			Assert.True(conf.CalcEnrollCount(1, 3000, 20000, 600) > n);
			Assert.True(conf.CalcEnrollCount(1, 6000, 20000, 100) < n);
			// An enormous second argument with zero third and fourth still gives 1, not 0 or a
			// negative count.
			Assert.Equal(1, conf.CalcEnrollCount(1, 100000000, 0, 0));
		}
	}
}
