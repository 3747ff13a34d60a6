/*
 * Holds exam and contest results as BasicInfo objects that clear with Init(), restore with
 * Init(table) and save with Pack. ScoreData keeps one exam's top scores and a count per score
 * band. HTestData adds the entrance-exam outcome and admission counts on top of that. CountData
 * keeps counters by id, and StoryData keeps a set of ids. Collections are converted through
 * HashCodeTool, and every Init(table) clears first, so a load never merges with old contents.
 */
using System.Collections;
using System.Collections.Generic;
using HeadMaster.Base;
using HeadMaster.Conf;

namespace HeadMaster.Data
{
	// 考试成绩数据
	public class ScoreData : BasicInfo
	{
		// 排名保留的人数
		public const int RankCount = 10;

		protected int _id;
		// 前几名的分数，[0]为最高
		protected List<int> _score_rank;
		// 各分数段(StudentScore.id)的人数
		protected Dictionary<int, int> _score_dict;

		public ScoreData()
		{
			_id = 0;
			_score_rank = new List<int>();
			_score_dict = new Dictionary<int, int>();
		}

		// 考试ID(StudentTests)
		public int ID { get { return _id; } }
		public List<int> ScoreRank { get { return _score_rank; } }
		public Dictionary<int, int> ScoreDict { get { return _score_dict; } }

		/// <summary>
		/// Keeps the best RankCount scores and counts every student into each configured band, so
		/// every StudentScore id is a key even when its count is 0.
		/// </summary>
		public void SetScore(int id, List<int> scores)
		{
			_id = id;
			// Sorts the caller's own list in place, highest first, so the caller sees it
			// reordered.
			scores.Sort((a, b) => b.CompareTo(a));
			// GetRange copies at most RankCount scores. With fewer students it takes them all, and
			// an empty list gives an empty rank.
			_score_rank = scores.GetRange(0, scores.Count < RankCount ? scores.Count : RankCount);
			_score_dict.Clear();
			foreach (StudentScore conf in ConfManager.Instance.StudentScores)
			{
				int count = 0;
				foreach (int score in scores)
				{
					// Bands include both ends. A score in no band is counted nowhere, and a score
					// in overlapping bands is counted in each. Example: band 60-79 with scores 95,
					// 79, 60 and 59 counts 2.
					if (score >= conf.down && score <= conf.up)
						count++;
				}
				_score_dict[conf.id] = count;
			}
		}

		public override void Init()
		{
			_id = 0;
			_score_rank.Clear();
			_score_dict.Clear();
		}

		public override void Init(Hashtable table)
		{
			Init();
			if (table == null)
				return;
			_id = !table.ContainsKey("id") ? _id : int.Parse(table["id"].ToString());
			if (table.ContainsKey("rank"))
				HashCodeTool.Decode(table["rank"] as ArrayList, _score_rank);
			if (table.ContainsKey("dict"))
				HashCodeTool.Decode(table["dict"] as Hashtable, _score_dict);
		}

		public override Hashtable Pack()
		{
			Hashtable table = new Hashtable();
			table["id"] = _id;
			table["rank"] = HashCodeTool.Encode(_score_rank);
			table["dict"] = HashCodeTool.Encode(_score_dict);
			return table;
		}
	}

	// 高考数据
	public class HTestData : ScoreData
	{
		private HTestState _state;
		// 是否出了状元
		private bool _first;
		// 高考年份
		private int _year;
		// 院校录取人数
		private Dictionary<int, int> _univ_dict;
		// 层次录取人数
		private Dictionary<int, int> _admit_dict;

		public HTestData()
		{
			_state = HTestState.None;
			_first = false;
			_year = 0;
			_univ_dict = new Dictionary<int, int>();
			_admit_dict = new Dictionary<int, int>();
		}

		public HTestState State { get { return _state; } set { _state = value; } }
		public bool First { get { return _first; } set { _first = value; } }
		public int Year { get { return _year; } set { _year = value; } }
		public Dictionary<int, int> UnivDict { get { return _univ_dict; } }
		public Dictionary<int, int> AdmitDict { get { return _admit_dict; } }

		public int GetUniv(int id)
		{
			return _univ_dict.ContainsKey(id) ? _univ_dict[id] : 0;
		}

		public int GetAdmit(int level)
		{
			return _admit_dict.ContainsKey(level) ? _admit_dict[level] : 0;
		}

		public string GetName()
		{
			return _year + "年高考成绩";
		}

		public override void Init()
		{
			base.Init();
			_state = HTestState.None;
			_first = false;
			_year = 0;
			_univ_dict.Clear();
			_admit_dict.Clear();
		}

		public override void Init(Hashtable table)
		{
			// This calls the overridden Init(), so both the base and the derived fields are
			// cleared. base.Init(table) then clears the base part again before reading it.
			Init();
			if (table == null)
				return;
			base.Init(table);
			_state = !table.ContainsKey("state") ? _state : (HTestState)int.Parse(table["state"].ToString());
			_first = !table.ContainsKey("first") ? _first : bool.Parse(table["first"].ToString());
			_year = !table.ContainsKey("year") ? _year : int.Parse(table["year"].ToString());
			if (table.ContainsKey("univ"))
				HashCodeTool.Decode(table["univ"] as Hashtable, _univ_dict);
			if (table.ContainsKey("admit"))
				HashCodeTool.Decode(table["admit"] as Hashtable, _admit_dict);
		}

		public override Hashtable Pack()
		{
			// Starts from the base table, so an HTestData table also carries id, rank and dict.
			Hashtable table = base.Pack();
			table["state"] = (int)_state;
			table["first"] = _first.ToString();
			table["year"] = _year;
			table["univ"] = HashCodeTool.Encode(_univ_dict);
			table["admit"] = HashCodeTool.Encode(_admit_dict);
			return table;
		}
	}

	// 按ID计数的数据（奖牌、技能比赛）
	public class CountData : BasicInfo
	{
		private Dictionary<int, int> _count_dict = new Dictionary<int, int>();

		public int GetCount(int id)
		{
			return _count_dict.ContainsKey(id) ? _count_dict[id] : 0;
		}

		public void AddCount(int id, int count)
		{
			// A missing id starts from 0, so the first AddCount stores count itself.
			_count_dict[id] = GetCount(id) + count;
		}

		public override void Init()
		{
			_count_dict.Clear();
		}

		public override void Init(Hashtable table)
		{
			Init();
			if (table != null && table.ContainsKey("count"))
				HashCodeTool.Decode(table["count"] as Hashtable, _count_dict);
		}

		public override Hashtable Pack()
		{
			Hashtable table = new Hashtable();
			table["count"] = HashCodeTool.Encode(_count_dict);
			return table;
		}
	}

	// 技能比赛数据
	public class CTestData : CountData { }

	// 奖牌数据
	public class MedalData : CountData { }

	// 故事数据
	public class StoryData : BasicInfo
	{
		private List<int> _story_list = new List<int>();

		public bool IsExist(int id)
		{
			return _story_list.Contains(id);
		}

		public void AddStory(int id)
		{
			// Adds each id only once, so the list keeps first-added order with no duplicates.
			if (!_story_list.Contains(id))
				_story_list.Add(id);
		}

		public override void Init()
		{
			_story_list.Clear();
		}

		public override void Init(Hashtable table)
		{
			Init();
			if (table != null && table.ContainsKey("story"))
				HashCodeTool.Decode(table["story"] as ArrayList, _story_list);
		}

		public override Hashtable Pack()
		{
			Hashtable table = new Hashtable();
			table["story"] = HashCodeTool.Encode(_story_list);
			return table;
		}
	}
}
