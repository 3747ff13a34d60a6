/*
 * Announces a sponsorship whose amount comes from configuration, looked up by school level and
 * sponsor level. Acknowledging or closing the popup adds that money and sets ExpendFlag.
 */
using HeadMaster.Base;
using HeadMaster.Conf;
using HeadMaster.Data;

namespace HeadMaster.Event
{
    public class ExpendAddHandler : CommonHandler
    {
        public ExpendAddHandler(UnityEngine.GameObject panel, SchoolInfo school, IEventManager manager) : base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["ExpendAdd"];
        }

        protected override void OnHandle(EventInfo info)
        {
            // A missing "level" argument means sponsor level 1.
            int level = !info._args.ContainsKey("level") ? 1 : int.Parse(info._args["level"].ToString());
            var sponsor = ConfManager.Instance.SchoolSponsors[_school_info.Level][level];
            _popup_control.SetTitle(_popup_msg.title);
            _popup_control.SetContent(string.Format(_popup_msg.content, GameControl.Instance.RandomSponsor(level), CommonTool.ValueToCStr(sponsor.money)));
            _popup_control.SetButton(PopupButton.Middle, _popup_msg.middle, OnClick);
            _popup_control.SetClose(OnClick, 5);
        }

        protected override void OnClick()
        {
            // Re-reads the level from the stored event and looks the sponsor up again. The money
            // credited matches what OnHandle showed as long as the configuration and school level
            // are unchanged.
            int level = !_event_info._args.ContainsKey("level") ? 1 : int.Parse(_event_info._args["level"].ToString());
            var sponsor = ConfManager.Instance.SchoolSponsors[_school_info.Level][level];
            _school_info.IncreaseMoney(sponsor.money);
            _school_info.ExpendFlag = true;
            Finish();
        }
    }
}
