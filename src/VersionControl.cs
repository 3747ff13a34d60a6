/*
 * Shows the current and newest version strings. The update button opens the update link when an
 * update is allowed, and otherwise reveals a prompt. Closing hides the panel, then runs the
 * callback passed to Show.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 显示版本更新内容
/// </summary>
public class VersionControl : MonoBehaviour
{
    public Text NowText;
    public Text NewText;
    public Text PromptText;

    private UnityEngine.Events.UnityAction _close_event;

    private void Awake()
    {
        _close_event = null;
        // The prompt starts hidden and is shown only by OnUpdateClick when updating is not
        // possible.
        PromptText.gameObject.SetActive(false);
    }

    public void Show(UnityEngine.Events.UnityAction close_event)
    {
        gameObject.SetActive(true);

        _close_event = close_event;

        NowText.text = InfoControl.Instance.VersionNow;
        NewText.text = InfoControl.Instance.VersionNew;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void OnCloseClick()
    {
        Hide();
        if (_close_event != null)
        {
            _close_event();
        }
    }

    public void OnUpdateClick()
    {
        if (InfoControl.Instance.CanUpdate)
        {
            Application.OpenURL(InfoControl.Instance.UpdateUrl);
        }
        else
        {
            PromptText.gameObject.SetActive(true);
        }
    }
}
