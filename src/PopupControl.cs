using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// 弹框控件
/// </summary>
public class PopupControl : MonoBehaviour
{
    /// <summary>
    /// 标题内容
    /// </summary>
    public Text TitleText;

    /// <summary>
    /// 内容文字
    /// </summary>
    public Text ContentText;

    /// <summary>
    /// 自定提示
    /// </summary>
    public Text PromptText;

    /// <summary>
    /// 左侧按钮
    /// </summary>
    public Button LeftButton;

    /// <summary>
    /// 右侧按钮
    /// </summary>
    public Button RightButton;

    /// <summary>
    /// 中间按钮
    /// </summary>
    public Button MiddleButton;

    /// <summary>
    /// 倒计时组件
    /// </summary>
    public DownTimer DownTimer;

    /// <summary>
    /// 关闭计时
    /// </summary>
    public Text CloseText;

    #region 接口方法

    /// <summary>
    /// 播放音效
    /// </summary>
    /// <param name="sound"></param>
    public void PlaySound(string sound)
    {
        SoundControl.Instance.PlayEffect(sound);
    }

    /// <summary>
    /// 设置标题
    /// </summary>
    /// <param name="info"></param>
    public void SetTitle(string info)
    {
        TitleText.text = info;
    }

    /// <summary>
    /// 设置内容
    /// </summary>
    /// <param name="info"></param>
    public void SetContent(string info)
    {
        // Every content string gets a fixed salutation and an indented first line prepended.
        // Callers pass only the body text.
        ContentText.text = "校长大人:\n　　" + info;
    }

    /// <summary>
    /// 设置提示
    /// </summary>
    /// <param name="info"></param>
    public void SetPrompt(string info)
    {
        PromptText.text = info;
        // The prompt stays hidden until it is set here, and ResetButton hides it again.
        PromptText.gameObject.SetActive(true);
    }

    /// <summary>
    /// 设置关闭
    /// </summary>
    /// <param name="call"></param>
    public void SetClose(UnityAction call, int time = 5)
    {
        CloseText.gameObject.SetActive(true);
        // TimerUpdate refreshes the countdown label on each tick. The call runs when the time runs
        // out, after 5 seconds by default.
        DownTimer.StartTimer(time, TimerUpdate, call);
    }

    /// <summary>
    /// 设置按钮
    /// </summary>
    /// <param name="name"></param>
    /// <param name="call"></param>
    public void SetButton(PopupButton button, string name, UnityAction call)
    {
        Button b;
        switch (button)
        {
            case PopupButton.Left:
                b = LeftButton;
                break;

            case PopupButton.Right:
                b = RightButton;
                break;

            // Any value other than Left or Right uses the middle button.
            default:
                b = MiddleButton;
                break;
        }

        b.gameObject.SetActive(true);
        // The label is read from the button's first child, which must carry a Text component.
        b.transform.GetChild(0).GetComponent<Text>().text = name;
        // Listeners accumulate. Setting the same button twice without ResetButton runs both
        // callbacks on one click.
        b.onClick.AddListener(call);
    }

    /// <summary>
    /// 重置按钮
    /// </summary>
    public void ResetButton()
    {
        // Listeners are removed so a reused popup never fires callbacks from a previous showing.
        LeftButton.onClick.RemoveAllListeners();
        RightButton.onClick.RemoveAllListeners();
        MiddleButton.onClick.RemoveAllListeners();

        LeftButton.gameObject.SetActive(false);
        RightButton.gameObject.SetActive(false);
        MiddleButton.gameObject.SetActive(false);
        PromptText.gameObject.SetActive(false);
        CloseText.gameObject.SetActive(false);

        // 关闭倒计时器
        DownTimer.StopTimer();
    }

    #endregion

    #region 私有方法

    /// <summary>
    /// 唤醒方法
    /// </summary>
    void Awake()
    {
        // The popup starts with buttons, prompt and countdown hidden, so only what a caller sets
        // becomes visible.
        ResetButton();
    }

    /// <summary>
    /// 计时器刷新
    /// </summary>
    void TimerUpdate()
    {
        CloseText.text = string.Format("{0}秒后自动关闭", DownTimer.RestTime);
    }

    #endregion
}
