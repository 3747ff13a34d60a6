/*
 * Tracks one admissions season. StartEnroll records the tuition, plan, ratio and current school
 * level and clears the running totals. EnrollStat() marks the new class as ready to take students.
 * Each EnrollStat(students, fees, count) call adds a batch to the fee total, the headcount, the
 * batch count and the map from level to count. StopEnroll closes the season but leaves the totals
 * and tuition readable until the next StartEnroll. Both Init overloads start from Reset, and
 * Init(Hashtable) then restores each saved key it finds, so a missing key keeps its reset value.
 */
using System.Collections;
using System.Collections.Generic;
using HeadMaster.Base;

namespace HeadMaster.Data
{
	// 招生信息
	public class EnrollInfo : CommonInfo
	{
		// 招生季进行中
		private bool _enroll_flag;
		// 新生班已建立，可以接收学生
		private bool _enroll_state;
		private int _plan_count;
		private int _enroll_count;
		private int _enroll_times;
		private int _enroll_fee;
		// 学费
		private int _enroll_charge;
		// 计划/预计
		private float _enroll_ratio;
		// 招生时的学校等级
		private int _school_level;
		// 层次 -> 人数
		private Dictionary<int, int> _students;

		public EnrollInfo(SchoolInfo school) : base(school)
		{
			_students = new Dictionary<int, int>();
		}

		public bool EnrollFlag { get { return _enroll_flag; } }
		public bool EnrollState { get { return _enroll_state; } }
		public int PlanCount { get { return _plan_count; } }
		public int EnrollCount { get { return _enroll_count; } }
		public int EnrollTimes { get { return _enroll_times; } }
		public int EnrollFee { get { return _enroll_fee; } }
		public int EnrollCharge { get { return _enroll_charge; } }
		public float EnrollRatio { get { return _enroll_ratio; } }
		public int SchoolLevel { get { return _school_level; } }
		public Dictionary<int, int> Students { get { return _students; } }

		// 开始招生
		public void StartEnroll(int spend, int charge, int plan, float ratio)
		{
			_enroll_charge = charge;
			_plan_count = plan;
			_enroll_ratio = ratio;
			_school_level = _school_info.Level;
			_enroll_flag = true;
			// State goes false because a new class must be set up again before batches are taken
			// in. EnrollStat() sets it back to true.
			_enroll_state = false;
			_enroll_count = 0;
			_enroll_times = 0;
			_enroll_fee = 0;
			_students.Clear();
		}

		// 新生班已建立
		public void EnrollStat()
		{
			_enroll_state = true;
		}

		// 统计一批新生
		public void EnrollStat(Dictionary<int, int> students, int fees, int count)
		{
			_enroll_fee += fees;
			// The caller's count is added as given and is not recomputed from the students map.
			_enroll_count += count;
			_enroll_times++;
			foreach (var val in students)
				_students[val.Key] = (_students.ContainsKey(val.Key) ? _students[val.Key] : 0) + val.Value;
		}

		// 停止招生，学费保留到下次招生
		public void StopEnroll()
		{
			_enroll_flag = false;
			_enroll_state = false;
		}

		// 转学状态调整（转学处理不留统计）
		public void TransferStat()
		{
		}

		/// <summary>
		/// Both Init overloads use this, so a load starts from the same zeroed state as a plain
		/// Init.
		/// </summary>
		private void Reset()
		{
			_enroll_flag = false;
			_enroll_state = false;
			_plan_count = 0;
			_enroll_count = 0;
			_enroll_times = 0;
			_enroll_fee = 0;
			_enroll_charge = 0;
			_enroll_ratio = 0;
			_school_level = 0;
			_students.Clear();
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
			_enroll_flag = !table.ContainsKey("flag") ? _enroll_flag : bool.Parse(table["flag"].ToString());
			_enroll_state = !table.ContainsKey("state") ? _enroll_state : bool.Parse(table["state"].ToString());
			_plan_count = !table.ContainsKey("plan") ? _plan_count : int.Parse(table["plan"].ToString());
			_enroll_count = !table.ContainsKey("count") ? _enroll_count : int.Parse(table["count"].ToString());
			_enroll_times = !table.ContainsKey("times") ? _enroll_times : int.Parse(table["times"].ToString());
			_enroll_fee = !table.ContainsKey("fee") ? _enroll_fee : int.Parse(table["fee"].ToString());
			_enroll_charge = !table.ContainsKey("charge") ? _enroll_charge : int.Parse(table["charge"].ToString());
			// Read back with float.Parse because Pack saves the ratio as its ToString text.
			_enroll_ratio = !table.ContainsKey("ratio") ? _enroll_ratio : float.Parse(table["ratio"].ToString());
			_school_level = !table.ContainsKey("level") ? _school_level : int.Parse(table["level"].ToString());
			if (table.ContainsKey("students"))
				HashCodeTool.Decode(table["students"] as Hashtable, _students);
		}

		public override Hashtable Pack()
		{
			Hashtable table = new Hashtable();
			table["flag"] = _enroll_flag.ToString();
			table["state"] = _enroll_state.ToString();
			// Integers are stored as numbers, while booleans and floats are stored as text. Init
			// parses every value through ToString, so either form loads.
			table["plan"] = _plan_count;
			table["count"] = _enroll_count;
			table["times"] = _enroll_times;
			table["fee"] = _enroll_fee;
			table["charge"] = _enroll_charge;
			// A plan over an expected 0 gives Infinity, which JSON numbers cannot hold.
			table["ratio"] = _enroll_ratio.ToString();
			table["level"] = _school_level;
			table["students"] = HashCodeTool.Encode(_students);
			return table;
		}
	}
}
