/*
 * Purchase panel for two paid options, advertising and speed, whose state is read and bought
 * through the PayControl singleton. Show stores a close callback and calls ShowData, which shows
 * either the purchased text or the buy panel for each option. Each buy or restore click raises
 * ShadePanel before starting the PayControl request. OnCallback lowers it, refreshes on a success
 * result and shows a configured error prompt otherwise.
 */
using HeadMaster.Conf;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Active1Control : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake with no check, so if several copies exist the last one to awaken is the
    /// one stored.
    /// </summary>
    public static Active1Control Instance;

    public Text PromptText;

    public GameObject AdvertText;
    public GameObject SpeedText;

    public GameObject AdvertPanel;
    public GameObject SpeedPanel;
    /// <summary>
    /// Covers the panel while a purchase or restore is pending; hidden in Awake so the panel first
    /// opens unblocked.
    /// </summary>
    public GameObject ShadePanel;

    private UnityAction _close_event;

    void Awake()
    {
        Instance = this;

        _close_event = null;
        ShadePanel.SetActive(false);
    }

    private void ShowData()
    {
        if (PayControl.Instance.IsPay(PayType.Advert))
        {
            AdvertPanel.SetActive(false);
            AdvertText.SetActive(true);
        }
        else
        {
            AdvertPanel.SetActive(true);
            AdvertText.SetActive(false);
        }

        if (PayControl.Instance.IsPay(PayType.Speed))
        {
            SpeedPanel.SetActive(false);
            SpeedText.SetActive(true);
        }
        else
        {
            SpeedPanel.SetActive(true);
            SpeedText.SetActive(false);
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

    public void OnAdvertClick()
    {
        // Raised before Buy so clicks made while the request is open land on the shade instead of
        // the buttons.
        ShadePanel.SetActive(true);
        PayControl.Instance.Buy(PayType.Advert, OnCallback);
    }

    public void OnAdRestoreClick()
    {
        ShadePanel.SetActive(true);
        PayControl.Instance.Restore(PayType.Advert, OnCallback);
    }

    public void OnSpeedClick()
    {
        ShadePanel.SetActive(true);
        PayControl.Instance.Buy(PayType.Speed, OnCallback);
    }

    public void OnSpRestoreClick()
    {
        ShadePanel.SetActive(true);
        PayControl.Instance.Restore(PayType.Speed, OnCallback);
    }

    /// <summary>
    /// Tapping the shade does not cancel the pending request; it only shows the PayError3 prompt.
    /// </summary>
    public void OnShadeClick()
    {
        ShowPrompt(ConfManager.Instance.PromptKeys["PayError3"]);
    }

    private void ShowPrompt(string msg)
    {
        PromptText.text = msg;
        PromptText.gameObject.SetActive(true);
    }

    /// <summary>
    /// Lowers the shade for every result. Any of the three success results re-reads both purchase
    /// states rather than updating only the option that succeeded. Results not listed below only
    /// lower the shade.
    /// </summary>
    private void OnCallback(PayResult type)
    {
        ShadePanel.SetActive(false);
        switch (type)
        {
            case PayResult.AllSuccess:
            case PayResult.AdvertSuccess:
            case PayResult.SpeedSuccess:
                ShowData();
                break;
            case PayResult.NoRestore:
                ShowPrompt(ConfManager.Instance.PromptKeys["PayError2"]);
                break;
            case PayResult.BuyError:
                ShowPrompt(ConfManager.Instance.PromptKeys["PayError1"]);
                break;
        }
    }
}
