/*
 * Fills the shared popup for the facility-aging reminder. The aging count is read from
 * HardwareInfo when the event is handled, not when it was raised. The detail panel component is
 * fetched once in the constructor. The left button reuses CommonHandler's OnClick, which finishes
 * the event.
 */
using UnityEngine;
using HeadMaster.Conf;
using HeadMaster.Data;

namespace HeadMaster.Event
{
    /// <summary>
    /// 校舍老化提醒：左=暂不处理，右=打开校舍详情（关闭详情后结束事件）
    /// 内容占位：{0}老化设施数
    /// </summary>
    public class BuildAgingHandler : CommonHandler
    {
        protected HdetailControl _hdetail_control;

        public BuildAgingHandler(GameObject panel, SchoolInfo school, IEventManager manager, GameObject hdetail_panel) : base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["BuildAging"];
            _hdetail_control = hdetail_panel.GetComponent<HdetailControl>();
        }

        protected override void OnHandle(EventInfo info)
        {
            _popup_control.SetTitle(_popup_msg.title);
            _popup_control.SetContent(string.Format(_popup_msg.content, _school_info.HardwareInfo.GetAgingCount()));
            _popup_control.SetButton(PopupButton.Left, _popup_msg.left, OnClick);
            _popup_control.SetButton(PopupButton.Right, _popup_msg.right, OnDetailClick);
        }

        protected virtual void OnDetailClick()
        {
            _hdetail_control.Show(Finish);
        }
    }
}
