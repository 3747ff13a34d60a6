/*
 * Shows the guide dialogue as a sequence of configured messages, keyed 1, 2, 3 and so on, with
 * each one typed out a character at a time. Each message is formatted with the school name as its
 * first argument. A click either finishes the message being typed or moves on to the next one.
 * When the next key is missing from GuideMsgs, the panel hides and calls the callback given to
 * Show.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HeadMaster.Conf;

public class GuideControl : MonoBehaviour {
    public Text TalkText;
    public float TalkSpeed = 0.05f;

    /// <summary>
    /// ShowText increments this before the lookup, so the reset to 0 in Show makes the first
    /// message key 1.
    /// </summary>
    private int _talk_index;
    private string _talk_msg;
    private Coroutine _talk_coroutine;
    private UnityEngine.Events.UnityAction _close_event;

    void Awake() {
        _talk_msg = string.Empty;
        _talk_index = 0;
        _close_event = null;
        _talk_coroutine = null;
    }

    public void Show(UnityEngine.Events.UnityAction close_event) {
        gameObject.SetActive(true);

        _close_event = close_event;
        _talk_index = 0;
        _talk_msg = string.Empty;

        ShowText();
    }

    public void Hide() {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// A non-null coroutine means a message is still being typed, so the click completes it instead
    /// of advancing.
    /// </summary>
    public void OnButtonClick() {
        if (_talk_coroutine != null) {
            StopCoroutine(_talk_coroutine);
            TalkText.text = _talk_msg;
            _talk_coroutine = null;
        }
        else {
            ShowText();
        }
    }

    private void ShowText() {
        _talk_index++;

        if (!ConfManager.Instance.GuideMsgs.ContainsKey(_talk_index)) {
            Hide();
            if(_close_event != null) {
                _close_event();
            }
            return;
        }

        _talk_msg = string.Format(ConfManager.Instance.GuideMsgs[_talk_index].msg
                                  , StageManager.Instance.SchoolInfo.Name);
        _talk_coroutine = StartCoroutine(LittleShow());
    }

    /// <summary>
    /// Each character is followed by a wait of TalkSpeed seconds, so a 20-character message at 0.05
    /// takes about one second. Clearing the field at the end lets the next click advance.
    /// </summary>
    private IEnumerator LittleShow() {
        int index = 0;
        string show_msg = string.Empty;
        while (index < _talk_msg.Length) {
            show_msg += _talk_msg[index].ToString();
            TalkText.text = show_msg;

            yield return new WaitForSeconds(TalkSpeed);
            index++;
        }
        _talk_coroutine = null;
    }
}
