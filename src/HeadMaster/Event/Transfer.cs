/*
 * Three handlers show a popup summarising students who transfer into or out of one grade, then
 * update the school when it is answered. Each reads grade, count, reason and, for transfers in,
 * fees and charge from the event args. It also decodes the optional "info" Hashtable into a map
 * from level to student count, and the popup lists counts for the two levels named by the
 * StudentSLevel and StudentALevel school params. Button callbacks re-read the args from
 * _event_info rather than sharing locals with OnHandle. Every button callback calls
 * EnrollInfo.TransferStat before Finish, whether students are added, removed or turned away.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using HeadMaster.Data;
using HeadMaster.Conf;
using HeadMaster.Base;

namespace HeadMaster.Event
{
    /// <summary>
    /// First-term transfer in: the group is offered for a fee, and the player may accept or turn it
    /// down.
    /// </summary>
    public class FirstTransferInHandler : CommonHandler
    {
        public FirstTransferInHandler(GameObject panel,
                        SchoolInfo school,
                        IEventManager manager) : base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["FirstTransferIn"];
        }
        protected override void OnHandle(EventInfo info)
        {
            // Every arg defaults to 0 when missing. A grade of 0 is then shown as 1, and reason 0
            // is still used as a key into EnrollTranss.
            int grade = info._args.ContainsKey("grade") ?
                int.Parse(info._args["grade"].ToString()):
                0;
            int fees = info._args.ContainsKey("fees") ?
                int.Parse(info._args["fees"].ToString()) :
                0;
            int count = info._args.ContainsKey("count") ?
                int.Parse(info._args["count"].ToString()) :
                0;
            int reason = info._args.ContainsKey("reason") ?
                int.Parse(info._args["reason"].ToString()) :
                0;
            // The two levels shown come from school params, not from the event. Other levels in
            // the info map are not listed in the text but are still enrolled on accept.
            int slevel = ConfManager.Instance.SchoolParams["StudentSLevel"];
            int alevel = ConfManager.Instance.SchoolParams["StudentALevel"];
            Dictionary<int, int> info_dict = null;
            if (info._args.ContainsKey("info"))
            {
                // Decoding turns the event's Hashtable into level id to student count. Without an
                // "info" arg the map is empty, so both shown counts are 0 and accepting adds no
                // students.
                info_dict = HashCodeTool.Decode(info._args["info"] as Hashtable);
            }
            else
            {
                info_dict = new Dictionary<int, int>();
            }
            // A level missing from the map is shown with a count of 0.
            int scount = 0;
            if (info_dict.ContainsKey(slevel))
            {
                scount = info_dict[slevel];
            }
            int acount = 0;
            if (info_dict.ContainsKey(alevel))
            {
                acount = info_dict[alevel];
            }
            // The content takes, in order: total count, shown grade, reason name, S level name and
            // count, A level name and count, then fees formatted by ValueToCStr. Total count is
            // the event's own figure and is not summed from the map.
            _popup_control.SetTitle(_popup_msg.title);
            // The first term's transfer comes before the classes move up, so a class is shown as the
            // grade it enters: class 0 appears as 1. The second term's come after, and show it as is.
            _popup_control.SetContent(string.Format(_popup_msg.content,
                                                    count,
                                                    grade+1,
                                                    ConfManager.Instance.EnrollTranss[reason].name,
                                                    ConfManager.Instance.StudentLevels[slevel].name,
                                                    scount,
                                                    ConfManager.Instance.StudentLevels[alevel].name,
                                                    acount,
                                                    CommonTool.ValueToCStr(fees)));
            // Left turns the transfer down and right accepts it. No close callback is set here,
            // unlike in the transfer-out popup.
            _popup_control.SetButton(PopupButton.Left, _popup_msg.left, OnClick);
            _popup_control.SetButton(PopupButton.Right, _popup_msg.right, OnEnrollClick);
        }
        /// <summary>
        /// Declining still advances the transfer state, so declining and accepting leave the same
        /// enrollment status and differ only in money and roster.
        /// </summary>
        protected override void OnClick()
        {
            // 状态调整
            _school_info.EnrollInfo.TransferStat();
            Finish();
        }
        /// <summary>
        /// Accepting reads grade, fees and info again from the stored event, since OnHandle's
        /// locals no longer exist when the button fires.
        /// </summary>
        protected void OnEnrollClick()
        {
            int grade = _event_info._args.ContainsKey("grade") ?
                int.Parse(_event_info._args["grade"].ToString()):
                0;
            int fees = _event_info._args.ContainsKey("fees") ?
                int.Parse(_event_info._args["fees"].ToString()) :
                0;
            Dictionary<int, int> info_dict = null;
            if (_event_info._args.ContainsKey("info"))
            {
                info_dict = HashCodeTool.Decode(_event_info._args["info"] as Hashtable);
            }
            else
            {
                info_dict = new Dictionary<int, int>();
            }
            // Money is added before any students are placed, and the full fee is collected even
            // when the info map is empty.
            _school_info.IncreaseMoney(fees);
            // 状态
            _school_info.EnrollInfo.TransferStat();
            // 插入信息
            foreach(KeyValuePair<int,int> kvp in info_dict)
            {
                // Students are added under the unshifted grade from the args, with no skill. There
                // is one call per level, each carrying that level's count.
                _school_info.StudentInfo.AppendStudent(grade, kvp.Key, StudentSkill.None, kvp.Value);
            }
            Finish();
        }
    }
    /// <summary>
    /// First-term transfer out: the player can only acknowledge it, and the students leave either
    /// way.
    /// </summary>
    public class FirstTransferOutHandler : CommonHandler
    {
        public FirstTransferOutHandler(GameObject panel,
                        SchoolInfo school,
                        IEventManager manager) : base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["FirstTransferOut"];
        }
        protected override void OnHandle(EventInfo info)
        {
            int grade = info._args.ContainsKey("grade") ?
                int.Parse(info._args["grade"].ToString()):
                0;
            int count = info._args.ContainsKey("count") ?
                int.Parse(info._args["count"].ToString()) :
                0;
            int reason = info._args.ContainsKey("reason") ?
                int.Parse(info._args["reason"].ToString()) :
                0;
            int slevel = ConfManager.Instance.SchoolParams["StudentSLevel"];
            int alevel = ConfManager.Instance.SchoolParams["StudentALevel"];
            Dictionary<int, int> info_dict = null;
            if (info._args.ContainsKey("info"))
            {
                info_dict = HashCodeTool.Decode(info._args["info"] as Hashtable);
            }
            else
            {
                info_dict = new Dictionary<int, int>();
            }
            int scount = 0;
            if (info_dict.ContainsKey(slevel))
            {
                scount = info_dict[slevel];
            }
            int acount = 0;
            if (info_dict.ContainsKey(alevel))
            {
                acount = info_dict[alevel];
            }
            _popup_control.SetTitle(_popup_msg.title);
            // These are the same slots as the transfer-in text minus the fee, with the grade again
            // shown one higher.
            _popup_control.SetContent(string.Format(_popup_msg.content,
                                                    count,
                                                    grade+1,
                                                    ConfManager.Instance.EnrollTranss[reason].name,
                                                    ConfManager.Instance.StudentLevels[slevel].name,
                                                    scount,
                                                    ConfManager.Instance.StudentLevels[alevel].name,
                                                    acount));
            // The middle button and closing both run OnClick, so students are removed however the
            // popup is dismissed.
            _popup_control.SetButton(PopupButton.Middle, _popup_msg.middle, OnClick);
            _popup_control.SetClose(OnClick, 5);
        }
        /// <summary>
        /// The transfer state advances before students are removed. Every level in the map, not
        /// only the two shown, loses its count from the given grade.
        /// </summary>
        protected override void OnClick()
        {
            int grade = _event_info._args.ContainsKey("grade") ?
                int.Parse(_event_info._args["grade"].ToString()):
                0;
            Dictionary<int, int> info_dict = null;
            if (_event_info._args.ContainsKey("info"))
            {
                info_dict = HashCodeTool.Decode(_event_info._args["info"] as Hashtable);
            }
            else
            {
                info_dict = new Dictionary<int, int>();
            }
            // 状态调整
            _school_info.EnrollInfo.TransferStat();
            // 删除信息
            foreach (KeyValuePair<int,int> kvp in info_dict)
            {
                // A missing "info" arg leaves the map empty, and the event then only advances the
                // transfer state.
                _school_info.StudentInfo.RemoveStudent(grade, kvp.Key, StudentSkill.None, kvp.Value);
            }
            Finish();
        }
    }
    /// <summary>
    /// Second-term transfer in works like the first-term version, but adds a charge on top of the
    /// fees and shows the grade as stored.
    /// </summary>
    public class SecondTransferInHandler : CommonHandler
    {
        public SecondTransferInHandler(GameObject panel,
                        SchoolInfo school,
                        IEventManager manager) : base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["SecondTransferIn"];
        }
        protected override void OnHandle(EventInfo info)
        {
            int grade = info._args.ContainsKey("grade") ?
                int.Parse(info._args["grade"].ToString()):
                0;
            int count = info._args.ContainsKey("count") ?
                int.Parse(info._args["count"].ToString()) :
                0;
            int fees = info._args.ContainsKey("fees") ?
                int.Parse(info._args["fees"].ToString()) :
                0;
            int reason = info._args.ContainsKey("reason") ?
                int.Parse(info._args["reason"].ToString()) :
                0;
            // charge defaults to 0, so an event without it collects only the fees on accept.
            int charge = info._args.ContainsKey("charge") ?
                int.Parse(info._args["charge"].ToString()) :
                0;
            int slevel = ConfManager.Instance.SchoolParams["StudentSLevel"];
            int alevel = ConfManager.Instance.SchoolParams["StudentALevel"];
            Dictionary<int, int> info_dict = null;
            if (info._args.ContainsKey("info"))
            {
                info_dict = HashCodeTool.Decode(info._args["info"] as Hashtable);
            }
            else
            {
                info_dict = new Dictionary<int, int>();
            }
            int scount = 0;
            if (info_dict.ContainsKey(slevel))
            {
                scount = info_dict[slevel];
            }
            int acount = 0;
            if (info_dict.ContainsKey(alevel))
            {
                acount = info_dict[alevel];
            }
            _popup_control.SetTitle(_popup_msg.title);
            // Slots {7} and {8} take fees and charge, each formatted by ValueToCStr.
            _popup_control.SetContent(string.Format(_popup_msg.content,
                                                    count,
                                                    grade,
                                                    ConfManager.Instance.EnrollTranss[reason].name,
                                                    ConfManager.Instance.StudentLevels[slevel].name,
                                                    scount,
                                                    ConfManager.Instance.StudentLevels[alevel].name,
                                                    acount,
                                                    CommonTool.ValueToCStr(fees),
                                                    CommonTool.ValueToCStr(charge)));
            _popup_control.SetButton(PopupButton.Left, _popup_msg.left, OnClick);
            _popup_control.SetButton(PopupButton.Right, _popup_msg.right, OnEnrollClick);
        }
        protected override void OnClick()
        {
            // 状态调整
            _school_info.EnrollInfo.TransferStat();
            Finish();
        }
        protected void OnEnrollClick()
        {
            int grade = _event_info._args.ContainsKey("grade") ?
                int.Parse(_event_info._args["grade"].ToString()):
                0;
            int fees = _event_info._args.ContainsKey("fees") ?
                int.Parse(_event_info._args["fees"].ToString()) :
                0;
            int charge = _event_info._args.ContainsKey("charge") ?
                int.Parse(_event_info._args["charge"].ToString()) :
                0;
            Dictionary<int, int> info_dict = null;
            if (_event_info._args.ContainsKey("info"))
            {
                info_dict = HashCodeTool.Decode(_event_info._args["info"] as Hashtable);
            }
            else
            {
                info_dict = new Dictionary<int, int>();
            }
            // Both amounts are collected together on accept, so fees 3000 and charge 500 add 3500.
            // Declining collects neither.
            _school_info.IncreaseMoney(fees + charge);
            // 状态
            _school_info.EnrollInfo.TransferStat();
            // 插入信息
            foreach(KeyValuePair<int,int> kvp in info_dict)
            {
                // Students join the grade exactly as given in the args, with no skill and each
                // level's count from the map.
                _school_info.StudentInfo.AppendStudent(grade, kvp.Key, StudentSkill.None, kvp.Value);
            }
            Finish();
        }
    }
}
