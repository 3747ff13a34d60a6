/*
 * Computes an agency grant from the school level, the final grade's admissions and the
 * organisation feeling, caps it and shows it. It pays the shown amount when the popup's middle
 * button is pressed or the popup is closed.
 */
using System.Collections.Generic;
using UnityEngine;
using HeadMaster.Data;
using HeadMaster.Conf;
using HeadMaster.Base;

namespace HeadMaster.Event
{
    /// <summary>
    /// 单位拨款事件处理类
    /// </summary>
    public class OrganBonusHandler : CommonHandler
    {
        public OrganBonusHandler(GameObject panel, SchoolInfo school, IEventManager manager) : base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["OrganBonus"];
        }

        protected override void OnHandle(EventInfo info)
        {
            OrganBonus organ_bonus = ConfManager.Instance.OrganBonuss[_school_info.Level];

            OrganiseFeel organise_feel = ConfManager.Instance.GetOrganiseFeel(_school_info.OrganiseFeel);

            long money = organ_bonus.money;
            GradeInfo grade_info= _school_info.StudentInfo.GetGradeInfo((int)GradeType.High3, true);
            foreach (KeyValuePair<int, int> pair in organ_bonus.admits)
            {
                // Adds, for each university, its admitted count times that university's amount.
                money += grade_info.HTestData.GetAdmit(pair.Key) * pair.Value;
            }
            // The feeling bonus is a percentage of the sum, and the result is then capped. For
            // example, a 10000 base plus 3 admits at 2000 makes 16000, a bonus of 25 makes 20000,
            // and a limit of 15000 cuts it to 15000.
            money += money * organise_feel.bonus_add / 100;

            int limit = ConfManager.Instance.SchoolParams["BonusLimit"];
            if (money > limit)
            {
                money = limit;
            }

            _popup_control.SetTitle(_popup_msg.title);
            _popup_control.SetContent(string.Format(_popup_msg.content, CommonTool.ValueToCStr(money)));
            _popup_control.SetButton(PopupButton.Middle, _popup_msg.middle, () =>
            {
                // Both actions pass the capped amount computed here, so the paid sum equals the
                // shown one.
                OnBonusClick(money);
            });
            _popup_control.SetClose(() =>
            {
                OnBonusClick(money);
            }, 5);
        }

        protected virtual void OnBonusClick(long money)
        {
            _school_info.IncreaseMoney(money);
            Finish();
        }
    }
}
