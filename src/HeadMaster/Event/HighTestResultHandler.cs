/*
 * Tells the player that admission notices have arrived. The middle button opens the admission
 * panel, and the event finishes only when that panel calls back.
 */
using UnityEngine;
using HeadMaster.Data;
using HeadMaster.Conf;

namespace HeadMaster.Event
{
    /// <summary>
    /// 高考录取通知事件处理类
    /// </summary>
    public class HighTestResultHandler : CommonHandler
    {
        protected AdmitControl _admit_control;

        public HighTestResultHandler(GameObject panel, SchoolInfo school, IEventManager manager, GameObject admit_panel) : base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["HighTestResult"];
            _admit_control = admit_panel.GetComponent<AdmitControl>();
        }

        protected override void OnHandle(EventInfo info)
        {
            int next_year = _school_info.TimeManager.CurrentYear;
            int pre_year = next_year - 1;

            _popup_control.SetTitle(_popup_msg.title);
            _popup_control.SetContent(string.Format(_popup_msg.content, pre_year, next_year));
            _popup_control.SetButton(PopupButton.Middle, _popup_msg.middle, OnClick);
        }

        protected override void OnClick()
        {
            // The event stays open until the admission panel invokes Callback.
            _admit_control.Show(Callback);
        }

        /// <summary>
        /// Passed to the admission panel as its completion action.
        /// </summary>
        protected void Callback()
        {
            Finish();
        }
    }
}
