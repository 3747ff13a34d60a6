/*
 * Text rows for popups, confirmation boxes, scrolling tips and the tutorial. They hold display
 * strings and flags only. PopupMsg adds a second middle button label and a sound to the fields
 * that PromptInfo has.
 */
namespace HeadMaster.Conf
{
	// 事件弹窗文本, 键为事件名
	public class PopupMsg
	{
		public string title;
		public string content;
		public string left;
		public string middle;
		public string middle2;
		public string right;
		public string sound;
	}

	// 确认框文本
	public class PromptInfo
	{
		public string title;
		public string content;
		public string left;
		public string middle;
		public string right;
	}

	// 滚动提示
	public class PromptMsg
	{
		public string info;
		public int important;
		public int show;
	}

	// 新手引导, id 从1连续编号
	public class GuideMsg
	{
		public int id;
		public string msg;
	}
}
