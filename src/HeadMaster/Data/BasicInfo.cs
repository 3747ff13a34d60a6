using System.Collections;

namespace HeadMaster.Data
{
	// 基础数据：初始化与打包
	public abstract class BasicInfo
	{
		// 用于初始化
		public abstract void Init();
		// 初始化
		public abstract void Init(Hashtable table);
		// 打包
		public abstract Hashtable Pack();
	}

	/// <summary>
	/// Data owned by a school. Day and month handles are not subscribed here: SchoolInfo drives its
	/// direct sub-infos through DayChange/MonthChange, and those drive their own children.
	/// </summary>
	public abstract class CommonInfo : BasicInfo
	{
		protected SchoolInfo _school_info;

		public CommonInfo(SchoolInfo school)
		{
			_school_info = school;
		}

		// 日变化
		public void DayChange() { Dayhandle(); }
		// 月变化
		public void MonthChange() { MonthHandle(); }

		// 每日触发
		protected virtual void Dayhandle() { }
		// 每月触发
		protected virtual void MonthHandle() { }

		protected void DoChangeEvent(ChangeEvent evt, int value)
		{
			if (evt != null) evt(value);
		}

		protected void DoPromptEvent(PromptEvent evt, string info)
		{
			if (evt != null) evt(info);
		}

		protected void DoRefreshEvent(RefreshEvent evt)
		{
			if (evt != null) evt();
		}
	}
}
