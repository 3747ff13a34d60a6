/*
 * Loads every configuration table once and answers lookups from them. Init reads each JSON table
 * through Load, which decodes it with MiniJson and lets Parse map it onto the row types. ToDict,
 * GroupList and Group then index the rows by one or two keys, and some tables are kept both as a
 * list and as a dictionary of the same rows. The lookup methods read these fields, so Init must
 * run first, and every random draw goes through the one shared generator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

namespace HeadMaster.Conf
{
	/// <summary>
	/// 配置管理: 每张表是 Resources/Conf/&lt;表名&gt;.json, Init 时读入.
	/// 以 int 为键的表在文件里是数组, 按文件顺序插入, 所以字典的遍历顺序就是配置顺序.
	/// </summary>
	public class ConfManager
	{
		private static ConfManager _instance;
		private bool _init_flag = false;
		private System.Random _random = new System.Random();

		public static ConfManager Instance
		{
			// Created on first use; every caller shares this instance and so the same loaded
			// tables.
			get
			{
				if (_instance == null)
				{
					_instance = new ConfManager();
				}
				return _instance;
			}
		}

		#region 配置表

		// 文本
		public Dictionary<string, int> SchoolParams;
		public Dictionary<string, PopupMsg> PopupMsgs;
		public Dictionary<string, string> PromptKeys;
		public Dictionary<string, PromptInfo> PromptInfos;
		public List<PromptMsg> PromptMsgs;
		public Dictionary<int, GuideMsg> GuideMsgs;
		// 学校
		public Dictionary<int, SchoolLevel> SchoolLevels;
		public List<SchoolRepute> SchoolReputes;
		public List<OrganiseFeel> OrganiseFeels;
		public Dictionary<int, SchoolMonth> SchoolMonths;
		public List<PrestigeRadio> PrestigeRadios;
		public Dictionary<int, PrestigeRadio> PrestigeRadio2s;
		public Dictionary<int, Dictionary<int, SchoolPolicy>> SchoolPolicys;
		public Dictionary<int, SchoolPolicy> SchoolPolicy2s;
		public Dictionary<int, SchoolActive> SchoolActives;
		public Dictionary<int, SchoolCorpor> SchoolCorpors;
		public Dictionary<int, Dictionary<int, SchoolSponsor>> SchoolSponsors;
		public Dictionary<int, int> SchoolAreas;
		public List<SchoolQualt> SchoolQualts;
		public Dictionary<int, TestBonus> TestBonuss;
		public Dictionary<int, HtestBonus> HtestBonuss;
		public Dictionary<int, HtestSpread> HtestSpreads;
		public Dictionary<int, OrganBonus> OrganBonuss;
		// 教师
		public Dictionary<int, TeacherLevel> TeacherLevels;
		public Dictionary<int, TeachSubject> TeachSubjects;
		public List<TeacherInit> TeacherInits;
		public Dictionary<int, EmployItem> EmployItems;
		public Dictionary<int, Dictionary<int, EmployTrain>> EmployTrains;
		public List<EmploySelf> EmploySelfs;
		public List<EmployHead> EmployHeads;
		public List<EmployInti> EmployIntis;
		// 设施
		public Dictionary<int, HardwareKind> HardwareKinds;
		public List<HardwareInit> HardwareInits;
		// 学生
		public Dictionary<int, StudentLevel> StudentLevels;
		public Dictionary<int, StudentGrade> StudentGrades;
		public List<StudentGrade> StudentGrade2s;
		public Dictionary<int, EnrollTrans> EnrollTranss;
		public Dictionary<int, List<EnrollCharge>> EnrollCharges;
		public Dictionary<int, List<EnrollSpend>> EnrollSpends;
		public Dictionary<int, List<EnrollRandom>> EnrollRandoms;
		public Dictionary<int, StudentUniv> StudentUnivs;
		public List<StudentAdmit> StudentAdmits;
		public Dictionary<int, StudentTest> StudentTests;
		public List<StudentScore> StudentScores;
		public Dictionary<int, StudentStory> StudentStorys;
		public Dictionary<int, StudentMedal> StudentMedals;
		public Dictionary<int, StudentCtest> StudentCtests;
		public Dictionary<int, Dictionary<int, StudentCcalc>> StudentCcalcs;
		// 事件
		public Dictionary<int, ThingItem> ThingItems;
		public Dictionary<int, List<ThingAppear>> ThingAppears;
		public Dictionary<int, ThingResult> ThingResults;
		public Dictionary<int, Dictionary<int, List<ThingResult>>> ThingResult2s;
		public List<TriggerPoint> TriggerPoints;
		public List<TriggerFixed> TriggerFixeds;

		#endregion

		// 配置初始化, 多次调用只读一次
		public void Init()
		{
			// The flag is set only at the end, so if a table fails to load, a later Init reads
			// every table again.
			if (_init_flag) return;

			SchoolParams = Load<Dictionary<string, int>>("SchoolParams");
			PopupMsgs = Load<Dictionary<string, PopupMsg>>("PopupMsgs");
			PromptKeys = Load<Dictionary<string, string>>("PromptKeys");
			PromptInfos = Load<Dictionary<string, PromptInfo>>("PromptInfos");
			PromptMsgs = Load<List<PromptMsg>>("PromptMsgs");
			// Int-keyed tables such as this one are read as lists and indexed by a row field;
			// SchoolParams and SchoolAreas are read directly as JSON objects.
			GuideMsgs = ToDict(Load<List<GuideMsg>>("GuideMsgs"), r => r.id);

			SchoolLevels = ToDict(Load<List<SchoolLevel>>("SchoolLevels"), r => r.level);
			SchoolReputes = Load<List<SchoolRepute>>("SchoolReputes");
			OrganiseFeels = Load<List<OrganiseFeel>>("OrganiseFeels");
			SchoolMonths = ToDict(Load<List<SchoolMonth>>("SchoolMonths"), r => r.month);
			PrestigeRadios = Load<List<PrestigeRadio>>("PrestigeRadios");
			// Indexes the same row objects as PrestigeRadios, keyed by kind.
			PrestigeRadio2s = ToDict(PrestigeRadios, r => r.kind);
			SchoolPolicy2s = ToDict(Load<List<SchoolPolicy>>("SchoolPolicys"), r => r.id);
			// Grouped from the id-indexed rows, so a duplicate id is kept once (the later row)
			// before grouping by kind and then by id.
			SchoolPolicys = Group(SchoolPolicy2s.Values, r => r.kind, r => r.id);
			SchoolActives = ToDict(Load<List<SchoolActive>>("SchoolActives"), r => r.id);
			SchoolCorpors = ToDict(Load<List<SchoolCorpor>>("SchoolCorpors"), r => r.id);
			SchoolSponsors = Group(Load<List<SchoolSponsor>>("SchoolSponsors"), r => r.school_level, r => r.tier);
			SchoolAreas = Load<Dictionary<int, int>>("SchoolAreas");
			SchoolQualts = Load<List<SchoolQualt>>("SchoolQualts");
			TestBonuss = ToDict(Load<List<TestBonus>>("TestBonuss"), r => r.school_level);
			HtestBonuss = ToDict(Load<List<HtestBonus>>("HtestBonuss"), r => r.school_level);
			HtestSpreads = ToDict(Load<List<HtestSpread>>("HtestSpreads"), r => r.school_level);
			OrganBonuss = ToDict(Load<List<OrganBonus>>("OrganBonuss"), r => r.school_level);

			TeacherLevels = ToDict(Load<List<TeacherLevel>>("TeacherLevels"), r => r.level);
			TeachSubjects = ToDict(Load<List<TeachSubject>>("TeachSubjects"), r => r.id);
			TeacherInits = Load<List<TeacherInit>>("TeacherInits");
			EmployItems = ToDict(Load<List<EmployItem>>("EmployItems"), r => r.id);
			EmployTrains = Group(Load<List<EmployTrain>>("EmployTrains"), r => r.school_level, r => r.subject);
			EmploySelfs = Load<List<EmploySelf>>("EmploySelfs");
			EmployHeads = Load<List<EmployHead>>("EmployHeads");
			EmployIntis = Load<List<EmployInti>>("EmployIntis");

			HardwareKinds = ToDict(Load<List<HardwareKind>>("HardwareKinds"), r => r.kind);
			foreach (HardwareLevel level in Load<List<HardwareLevel>>("HardwareLevels"))
			{
				// Each level row must name a kind already in HardwareKinds, or the lookup throws;
				// a repeated kind and level keeps the later row.
				HardwareKinds[level.kind].HardwareLevels[level.level] = level;
			}
			foreach (HardwareKind kind in HardwareKinds.Values)
			{
				// 等级升序, 设施从最高等级开始填充
				kind.Levels = new List<int>(kind.HardwareLevels.Keys);
				kind.Levels.Sort();
			}
			HardwareInits = Load<List<HardwareInit>>("HardwareInits");

			StudentLevels = ToDict(Load<List<StudentLevel>>("StudentLevels"), r => r.level);
			StudentGrade2s = Load<List<StudentGrade>>("StudentGrades");
			// Holds the same row objects as StudentGrade2s; RandomGradeList draws from these keys.
			StudentGrades = ToDict(StudentGrade2s, r => r.grade);
			EnrollTranss = ToDict(Load<List<EnrollTrans>>("EnrollTranss"), r => r.reason);
			EnrollCharges = GroupList(Load<List<EnrollCharge>>("EnrollCharges"), r => r.school_level);
			EnrollSpends = GroupList(Load<List<EnrollSpend>>("EnrollSpends"), r => r.school_level);
			// Random enrollment rows are grouped by charge_id, not by school level.
			EnrollRandoms = GroupList(Load<List<EnrollRandom>>("EnrollRandoms"), r => r.charge_id);
			StudentUnivs = ToDict(Load<List<StudentUniv>>("StudentUnivs"), r => r.id);
			StudentAdmits = Load<List<StudentAdmit>>("StudentAdmits");
			StudentTests = ToDict(Load<List<StudentTest>>("StudentTests"), r => r.id);
			StudentScores = Load<List<StudentScore>>("StudentScores");
			StudentStorys = ToDict(Load<List<StudentStory>>("StudentStorys"), r => r.id);
			StudentMedals = ToDict(Load<List<StudentMedal>>("StudentMedals"), r => r.id);
			StudentCtests = ToDict(Load<List<StudentCtest>>("StudentCtests"), r => r.id);
			StudentCcalcs = Group(Load<List<StudentCcalc>>("StudentCcalcs"), r => r.ctest, r => r.grade);

			ThingItems = ToDict(Load<List<ThingItem>>("ThingItems"), r => r.id);
			ThingAppears = GroupList(Load<List<ThingAppear>>("ThingAppears"), r => r.id);
			ThingResults = ToDict(Load<List<ThingResult>>("ThingResults"), r => r.rid);
			ThingResult2s = new Dictionary<int, Dictionary<int, List<ThingResult>>>();
			// Results are first keyed by rid, then split by id and, within each id, by handle,
			// keeping file order in each list.
			foreach (KeyValuePair<int, List<ThingResult>> pair in GroupList(ThingResults.Values, r => r.id))
			{
				ThingResult2s[pair.Key] = GroupList(pair.Value, r => r.handle);
			}
			TriggerPoints = Load<List<TriggerPoint>>("TriggerPoints");
			TriggerFixeds = Load<List<TriggerFixed>>("TriggerFixeds");

			_init_flag = true;
		}

		#region 方法

		// 随机数 [min, max), max <= min 时返回 min
		public int Random(int min, int max)
		{
			// Example: Random(5, 5) and Random(5, 3) both return 5.
			if (max <= min) return min;
			// Every random draw in the class uses this one generator.
			return _random.Next(min, max);
		}

		// 随机教师年龄(含上下限)
		public int RandomTeacherAge(int level)
		{
			TeacherLevel tl = TeacherLevels[level];
			// Adding 1 makes the upper age inclusive: ages 25 to 30 become Random(25, 31).
			return Random(tl.min_age, tl.max_age + 1);
		}

		// 声望所在的学校等级, 低于第一档时取第一档
		public SchoolLevel GetSchoolLevel(int prestige)
		{
			// The list follows dictionary order, which Band expects to be ascending by prestige.
			return Band(new List<SchoolLevel>(SchoolLevels.Values), prestige, r => r.prestige);
		}

		// 知名度所在的档次
		public SchoolRepute GetSchoolRepute(int repute)
		{
			return Band(SchoolReputes, repute, r => r.repute);
		}

		// 组织满意度所在的档次
		public OrganiseFeel GetOrganiseFeel(int feel)
		{
			return Band(OrganiseFeels, feel, r => r.feel);
		}

		/// <summary>
		/// 预计招生人数: 学校等级的基数, 按知名度与宣传费增加, 按学费减少, 至少为1.
		/// 例如基数100, 知名度500, 宣传费20000, 学费3000: 100 × 1.5 × 1.2 × 0.625 = 112.
		/// </summary>
		public int CalcEnrollCount(int level, int charge, int spend, int repute)
		{
			SchoolLevel conf = SchoolLevels[level];
			double count = conf.enroll_base;
			count *= 1.0 + (double)repute / SchoolParams["EnrollRepute"];
			count *= 1.0 + (double)spend / SchoolParams["EnrollSpend"];
			// Charge lowers the count by the factor EnrollCharge / (EnrollCharge + charge); a
			// charge of 0 leaves it unchanged.
			count *= (double)SchoolParams["EnrollCharge"] / (SchoolParams["EnrollCharge"] + charge);
			// The cast truncates toward zero, so the 112.5 of the example becomes 112; any result
			// below 1 becomes 1.
			return Math.Max(1, (int)count);
		}

		// 随机顺序的全部科目
		public List<int> RandomSubjectList()
		{
			// The keys are copied into a new list first, so each call returns a fresh shuffled
			// list.
			return Shuffle(new List<int>(TeachSubjects.Keys));
		}

		// 随机顺序的全部年级(1-3)
		public List<int> RandomGradeList()
		{
			return Shuffle(new List<int>(StudentGrades.Keys));
		}

		#endregion

		#region 读取

		private List<int> Shuffle(List<int> list)
		{
			// Fisher-Yates shuffle in place: j runs from 0 to i inclusive, and the same list
			// object is returned.
			for (int i = list.Count - 1; i > 0; --i)
			{
				int j = Random(0, i + 1);
				int t = list[i];
				list[i] = list[j];
				list[j] = t;
			}
			return list;
		}

		// 按下限分档: 取下限不超过 value 的最后一档 (表按下限升序)
		private static T Band<T>(List<T> rows, int value, Func<T, int> low)
		{
			// An empty table throws here. Example with lower bounds 0, 100 and 300: a value of 150
			// gives the 100 row, 300 gives the 300 row, and -5 falls back to the first row.
			T result = rows[0];
			foreach (T row in rows)
			{
				if (low(row) <= value)
				{
					result = row;
				}
			}
			return result;
		}

		private static Dictionary<int, T> ToDict<T>(IEnumerable<T> rows, Func<T, int> key)
		{
			Dictionary<int, T> dict = new Dictionary<int, T>();
			foreach (T row in rows)
			{
				// A repeated key overwrites the earlier row.
				dict[key(row)] = row;
			}
			return dict;
		}

		private static Dictionary<int, List<T>> GroupList<T>(IEnumerable<T> rows, Func<T, int> key)
		{
			Dictionary<int, List<T>> dict = new Dictionary<int, List<T>>();
			foreach (T row in rows)
			{
				// Rows keep their file order inside each group.
				if (!dict.ContainsKey(key(row)))
				{
					dict[key(row)] = new List<T>();
				}
				dict[key(row)].Add(row);
			}
			return dict;
		}

		private static Dictionary<int, Dictionary<int, T>> Group<T>(IEnumerable<T> rows, Func<T, int> key1, Func<T, int> key2)
		{
			Dictionary<int, Dictionary<int, T>> dict = new Dictionary<int, Dictionary<int, T>>();
			foreach (KeyValuePair<int, List<T>> pair in GroupList(rows, key1))
			{
				// Within one key1, a repeated key2 keeps the later row.
				dict[pair.Key] = ToDict(pair.Value, key2);
			}
			return dict;
		}

		private static T Load<T>(string table)
		{
			// Resources.Load returns null for a missing table, and asset.text then throws.
			TextAsset asset = Resources.Load<TextAsset>("Conf/" + table);
			return (T)Parse(MiniJson.jsonDecode(asset.text), typeof(T));
		}

		/// <summary>
		/// 把 MiniJson 的结果(Hashtable/ArrayList/数字/字符串)按字段类型转换; 行对象按字段名填充,
		/// 缺少的字符串字段为 "". 字典的 int 键按数值升序插入.
		/// </summary>
		private static object Parse(object json, Type type)
		{
			if (type == typeof(string))
			{
				// A JSON null becomes an empty string.
				return json == null ? string.Empty : json.ToString();
			}
			if (type.IsPrimitive)
			{
				// Numbers convert to the field's primitive type using the invariant culture.
				return Convert.ChangeType(json, type, CultureInfo.InvariantCulture);
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(type);
				// A JSON value that is not an array fails this cast.
				foreach (object o in (ArrayList)json)
				{
					list.Add(Parse(o, type.GetGenericArguments()[0]));
				}
				return list;
			}

			Hashtable table = (Hashtable)json;
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
			{
				Type[] args = type.GetGenericArguments();
				List<object> keys = new List<object>();
				foreach (object key in table.Keys)
				{
					// Keys are parsed to the key type and sorted before insertion, so int keys go
					// in numeric order: 2 before 10.
					keys.Add(Parse(key, args[0]));
				}
				keys.Sort();
				IDictionary dict = (IDictionary)Activator.CreateInstance(type);
				foreach (object key in keys)
				{
					// The lookup converts the parsed key back to text, so the JSON key must match
					// that text exactly; a key "02" parses to 2 and then looks up "2".
					dict[key] = Parse(table[Convert.ToString(key, CultureInfo.InvariantCulture)], args[1]);
				}
				return dict;
			}

			object row = Activator.CreateInstance(type);
			// Type.GetFields() lists every public field. JSON keys with no matching field are
			// ignored, and a missing non-string field keeps the value the constructor left.
			foreach (FieldInfo field in type.GetFields())
			{
				if (table.ContainsKey(field.Name))
				{
					field.SetValue(row, Parse(table[field.Name], field.FieldType));
				}
				else if (field.FieldType == typeof(string))
				{
					field.SetValue(row, string.Empty);
				}
			}
			return row;
		}

		#endregion
	}
}
