/*
 * Keeps the ids of the clubs a school has founded and sums their effects. AddCorpor skips
 * duplicates, so each club counts once in GetEffect. The list is saved as an array through
 * HashCodeTool.
 */
using System.Collections;
using System.Collections.Generic;
using HeadMaster.Base;
using HeadMaster.Conf;

namespace HeadMaster.Data
{
	// 学生社团信息
	public class CorporInfo : CommonInfo
	{
		private List<int> _corpor_list;

		public CorporInfo(SchoolInfo school) : base(school)
		{
			_corpor_list = new List<int>();
		}

		public bool HasExist(int id)
		{
			return _corpor_list.Contains(id);
		}

		public void AddCorpor(int id)
		{
			if (!_corpor_list.Contains(id))
				_corpor_list.Add(id);
		}

		public void DelCorpor(int id)
		{
			_corpor_list.Remove(id);
		}

		// 已成立社团的效果合计
		public float GetEffect(int id)
		{
			// Starts at 0, so a school with no clubs gets no bonus. Two clubs that give 0.1 and
			// 0.05 for the same id give 0.15.
			float effect = 0;
			foreach (int corpor in _corpor_list)
				effect += ConfManager.Instance.SchoolCorpors[corpor].GetEffect(id);
			return effect;
		}

		public override void Init()
		{
			_corpor_list.Clear();
		}

		public override void Init(Hashtable table)
		{
			Init();
			if (table != null && table.ContainsKey("corpor"))
				HashCodeTool.Decode(table["corpor"] as ArrayList, _corpor_list);
		}

		public override Hashtable Pack()
		{
			Hashtable table = new Hashtable();
			table["corpor"] = HashCodeTool.Encode(_corpor_list);
			return table;
		}
	}
}
