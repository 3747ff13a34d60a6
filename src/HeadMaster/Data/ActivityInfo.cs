/*
 * Keeps a per-school record of which activities were asked about or held, and whether this month's
 * sponsorship has been taken. MonthHandle runs from MonthChange and clears the sponsor flag, so
 * CanSponsor turns true again each month. Activity entries stay until Init is called. Pack writes
 * the activity map through HashCodeTool and the flag as a string. Init(Hashtable) reverses this
 * and keeps the defaults for any key that is absent.
 */
using System.Collections;
using System.Collections.Generic;
using HeadMaster.Base;

namespace HeadMaster.Data
{
	// 活动与赞助信息
	public class ActivityInfo : CommonInfo
	{
		// 活动ID -> 状态(ActivityHold)或举办后的天数
		private Dictionary<int, int> _active_dict;
		// 本月已获赞助
		private bool _sponsor_flag;

		public ActivityInfo(SchoolInfo school) : base(school)
		{
			_active_dict = new Dictionary<int, int>();
		}

		public bool SponsorFlag { get { return _sponsor_flag; } set { _sponsor_flag = value; } }

		public bool CanSponsor()
		{
			return !_sponsor_flag;
		}

		// 未询问过的活动视为不举办
		public int GetActive(int id)
		{
			return _active_dict.ContainsKey(id) ? _active_dict[id] : (int)ActivityHold.NHold;
		}

		public void SetActive(int id, int value)
		{
			_active_dict[id] = value;
		}

		// 赞助每月一次
		protected override void MonthHandle()
		{
			_sponsor_flag = false;
		}

		public override void Init()
		{
			_active_dict.Clear();
			_sponsor_flag = false;
		}

		public override void Init(Hashtable table)
		{
			Init();
			if (table == null)
				return;
			if (table.ContainsKey("active"))
				HashCodeTool.Decode(table["active"] as Hashtable, _active_dict);
			// The flag is read back with bool.Parse because Pack stores it as text.
			_sponsor_flag = !table.ContainsKey("sponsor") ? _sponsor_flag : bool.Parse(table["sponsor"].ToString());
		}

		public override Hashtable Pack()
		{
			Hashtable table = new Hashtable();
			table["active"] = HashCodeTool.Encode(_active_dict);
			table["sponsor"] = _sponsor_flag.ToString();
			return table;
		}
	}
}
