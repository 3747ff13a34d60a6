/*
 * Base for popup events. OnHandle fills the shared popup from _popup_msg, which subclasses set in
 * their constructors, and any button wired to OnClick ends the event through Finish.
 */
using HeadMaster.Data;
using UnityEngine;

namespace HeadMaster.Event
{
    /// <summary>
    /// 弹窗事件处理基类
    /// 默认显示标题、内容和一个中间按钮；结束时清空按钮的回调
    /// </summary>
    public class CommonHandler : EventHandler
    {
        public CommonHandler(GameObject panel, SchoolInfo school, IEventManager manager) : base(panel, school, manager)
        {
        }

        protected override void OnHandle(EventInfo info)
        {
            _popup_control.SetTitle(_popup_msg.title);
            _popup_control.SetContent(_popup_msg.content);
            _popup_control.SetButton(PopupButton.Middle, _popup_msg.middle, OnClick);
        }

        protected virtual void OnClick()
        {
            Finish();
        }

        /// <summary>
        /// 弹窗共用，SetButton 只会追加回调，所以每次结束都要重置
        /// </summary>
        protected override void OnFinish()
        {
            _popup_control.ResetButton();
        }
    }
}
