/*
 * Activation-code panel for the all-features purchase. ShowData shows PayControl's RandomKey and
 * either the code entry panel or the already-activated text. OnActiveClick checks the typed code
 * through PayControl.Active, showing a prompt on empty or rejected input and refreshing on
 * success. Closing hides the panel, then runs the callback stored by Show.
 */
using HeadMaster.Conf;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ActiveControl : MonoBehaviour
{
    public Text RandomText;

    public Text PromptText;

    public InputField ActiveInput;

    public GameObject ActiveText;
    public GameObject ActivePanel;

    private UnityAction _close_event;

    void Awake()
    {
        _close_event = null;
    }

    private void ShowData()
    {
        RandomText.text = PayControl.Instance.RandomKey;
        if (PayControl.Instance.IsPay(PayType.All))
        {
            ActivePanel.SetActive(false);
            ActiveText.SetActive(true);
        }
        else
        {
            ActivePanel.SetActive(true);
            ActiveText.SetActive(false);
        }
    }

    public void Show(UnityAction close_event)
    {
        gameObject.SetActive(true);
        _close_event = close_event;
        ShowData();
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

    public void OnActiveClick()
    {
        // Empty input is rejected here, so Active is never called with an empty code.
        if (ActiveInput.text == string.Empty)
        {
            PromptText.text = "请输入激活码";
            PromptText.gameObject.SetActive(true);
            return;
        }

        if (!PayControl.Instance.Active(PayType.All, ActiveInput.text))
        {
            PromptText.text = "激活码错误";
            PromptText.gameObject.SetActive(true);
            return;
        }
        // Refreshes so the entry panel is swapped for the activated text.
        ShowData();
    }
}
