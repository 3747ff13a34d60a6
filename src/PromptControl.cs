using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// 提示控件
/// </summary>
public class PromptControl : MonoBehaviour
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
    /// 中间按钮
    /// </summary>
    public Button MiddleButton;

    /// <summary>
    /// 右侧按钮
    /// </summary>
    public Button RightButton;
    
    #region 方法事件

    /// <summary>
    /// 唤醒方法
    /// </summary>
    private void Awake()
    {
        // The prompt stays hidden until SetPrompt is called.
        PromptText.gameObject.SetActive(false);
    }

    #endregion

    #region 接口方法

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
        ContentText.text = info;
    }

    /// <summary>
    /// 设置提示
    /// </summary>
    /// <param name="info"></param>
    public void SetPrompt(string info)
    {
        PromptText.text = info;
        PromptText.gameObject.SetActive(true);
    }

    /// <summary>
    /// 设置按钮
    /// </summary>
    /// <param name="name"></param>
    /// <param name="call"></param>
    public void SetButton(PromptButton button, string name, UnityAction call)
    {
        Button b;
        switch (button)
        {
            case PromptButton.Left:
                b = LeftButton;
                break;

            case PromptButton.Right:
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
        // Listeners accumulate until Hide clears them, so setting a button twice runs both
        // callbacks.
        b.onClick.AddListener(call);
    }

    /// <summary>
    /// 展示提示
    /// </summary>
    public void Show()
    {
        gameObject.SetActive(true);
        // Show hides the prompt, so SetPrompt must come after Show for the prompt to appear.
        PromptText.gameObject.SetActive(false);
    }

    /// <summary>
    /// 隐藏提示
    /// </summary>
    public void Hide()
    {
        // Hide clears all buttons and their listeners, so buttons must be set again before each
        // showing.
        gameObject.SetActive(false);
        PromptText.gameObject.SetActive(false);
        MiddleButton.gameObject.SetActive(false);
        LeftButton.gameObject.SetActive(false);
        RightButton.gameObject.SetActive(false);
        MiddleButton.onClick.RemoveAllListeners();
        LeftButton.onClick.RemoveAllListeners();
        RightButton.onClick.RemoveAllListeners();
    }

    #endregion
}
