/*
 * Handles an event in which students of one grade are transferring out, showing a popup with
 * counts per level and a charge. OnHandle reads the event arguments and fills the popup. The left
 * button removes the students and the right button pays the charge. The middle button, shown only
 * when the charge exceeds the school's money and a loan is possible, opens the loan panel.
 */
using System.Collections;
using System.Collections.Generic;

using HeadMaster.Base;
using HeadMaster.Conf;
using HeadMaster.Data;

namespace HeadMaster.Event
{
    public class SecondTransferOutHandler : CommonHandler
    {

        protected LoanControl _loan_control;
        public SecondTransferOutHandler(UnityEngine.GameObject panel,
                                SchoolInfo school,
                                IEventManager manager,
                                UnityEngine.GameObject loan_panel) : base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["SecondTransferOut"];
            _loan_control = loan_panel.GetComponent<LoanControl>();
        }

        protected override void OnHandle(EventInfo info)
        {
            // Missing arguments default to 0. Present ones are parsed from their string form, so a
            // non-numeric value throws.
            int grade = info._args.ContainsKey("grade") ? int.Parse(info._args["grade"].ToString()) : 0;
            int count = info._args.ContainsKey("count") ? int.Parse(info._args["count"].ToString()) : 0;
            int reason = info._args.ContainsKey("reason") ? int.Parse(info._args["reason"].ToString()) : 0;
            int charge = info._args.ContainsKey("charge") ? int.Parse(info._args["charge"].ToString()) : 0;

            // The level ids come from school parameters and serve as keys into the decoded
            // per-level counts; a level absent from the counts shows as 0.
            int SLevel = ConfManager.Instance.SchoolParams["StudentSLevel"];
            int ALevel = ConfManager.Instance.SchoolParams["StudentALevel"];

            Dictionary<int, int> dict = null;
            if (info._args.ContainsKey("info"))
            {
                dict = HashCodeTool.Decode(info._args["info"] as Hashtable);
            }
            else
            {
                dict = new Dictionary<int, int>();
            }

            int scount = 0;
            if (dict.ContainsKey(SLevel)) { scount = dict[SLevel]; }
            int acount = 0;
            if (dict.ContainsKey(ALevel)) { acount = dict[ALevel]; }

            _popup_control.SetTitle(_popup_msg.title);
            // The content format receives, in order, the count, the grade, the reason's name, the
            // S level name and count, the A level name and count, and the charge text, so the
            // configured message is read with placeholders {0} to {7} in that order.
            _popup_control.SetContent(
                string.Format(
                    _popup_msg.content,
                    count, grade,
                    ConfManager.Instance.EnrollTranss[reason].name,
                    ConfManager.Instance.StudentLevels[SLevel].name, scount,
                    ConfManager.Instance.StudentLevels[ALevel].name, acount,
                    CommonTool.ValueToCStr(charge))
                );
            _popup_control.SetButton(PopupButton.Left, _popup_msg.left, OnClick);
            if (charge > _school_info.Money && _school_info.CanLoan())
            {
                _popup_control.SetButton(PopupButton.Middle, _popup_msg.middle, OnLoanClick);
            }

            _popup_control.SetButton(PopupButton.Right, _popup_msg.right, OnBackClick);

        }

        protected override void OnClick()
        {

            int grade = _event_info._args.ContainsKey("grade") ? int.Parse(_event_info._args["grade"].ToString()) : 0;
            Dictionary<int, int> dict = null;
            if (_event_info._args.ContainsKey("info"))
            {
                dict = HashCodeTool.Decode(_event_info._args["info"] as Hashtable);
            }
            else
            {
                dict = new Dictionary<int, int>();
            }

            // The transfer is recorded first, then each level's count is removed from the grade
            // with StudentSkill.None.
            _school_info.EnrollInfo.TransferStat();
            foreach(var i in dict) {
                _school_info.StudentInfo.RemoveStudent(grade, i.Key, StudentSkill.None, i.Value);
            }

            Finish();
        }

        protected virtual void OnLoanClick()
        {
            _loan_control.Show(null);
        }

        protected virtual void OnBackClick()
        {
            int charge = _event_info._args.ContainsKey("charge") ? int.Parse(_event_info._args["charge"].ToString()) : 0;

            // If the money cannot be deducted, a prompt is shown and the popup stays open, so the
            // player can take a loan or choose the other button.
            if(!_school_info.DecreaseMoney(charge)) {
                _popup_control.SetPrompt(ConfManager.Instance.PromptKeys["MoneyLess"]);
                return;
            }

            Finish();

        }

    }
}
