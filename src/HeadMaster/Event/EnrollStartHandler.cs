/*
 * Opens the enrolment panel when the popup's button is pressed. Once that panel calls Callback,
 * the school moves into its enrolment state and the event closes.
 */
using HeadMaster.Conf;
using HeadMaster.Data;
using UnityEngine;
using UnityEngine.Events;

namespace HeadMaster.Event
{
    public class EnrollStartHandler : CommonHandler
    {
        protected EnrollControl _enroll_control;

        public EnrollStartHandler(GameObject panel, SchoolInfo school, IEventManager manager, GameObject enroll_panel) : base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["EnrollStart"];
            _enroll_control = enroll_panel.GetComponent<EnrollControl>();
        }

        protected override void OnClick()
        {
            _enroll_control.Show(Callback);
        }

        /// <summary>
        /// Runs only when the enrolment panel invokes it. Finish comes last because it clears the
        /// current event.
        /// </summary>
        protected virtual void Callback()
        {
            _school_info.StudentInfo.EnterEnroll();
            _school_info.EnrollInfo.EnrollStat();
            Finish();
        }
    }
}
