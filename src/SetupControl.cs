/*
 * Settings panel that mirrors GameControl's auto-save flag and game speed in its buttons and
 * writes the player's changes back to GameControl. Show stores the close callback, refreshes both
 * displays and shows the speed buttons only once the Speed purchase is paid, showing the text
 * instead otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// 设置
/// </summary>
public class SetupControl : MonoBehaviour 
{
	public GameObject SaveOpenBtn;
	public GameObject SaveCloseBtn;
	
	public GameObject SpeedPanel;
	public GameObject SpeedText;

	public Button NorSpeedBtn;
	public Button AddSpeedBtn;

	public Color SpeedOnColor;

	public Color SpeedOffColor;

	/// <summary>
	/// Set by Show and cleared in Awake, so closing before any Show invokes nothing.
	/// </summary>
	UnityAction	_close_event;
	
	void Awake() {
		_close_event = null;

		// Each button passes a fixed speed: 1 for the normal button, 2 for the faster one.
		NorSpeedBtn.onClick.AddListener(delegate {SpeedClick(1);});
		AddSpeedBtn.onClick.AddListener(delegate {SpeedClick(2);});
	}
	
	public void Show(UnityAction close_event) {
		gameObject.SetActive(true);

		_close_event = close_event;

		SetAutoSave(GameControl.Instance.AutoSave);
		SetGameSpeed(GameControl.Instance.GameSpeed);

		if (PayControl.Instance.IsPay(PayType.Speed)) {
			SpeedPanel.SetActive(true);
			SpeedText.SetActive(false);
		} else {
			SpeedPanel.SetActive(false);
			SpeedText.SetActive(true);
		}
	}

	public void Hide() {
		gameObject.SetActive(false);
	}

	public void OnCloseClick() {
		Hide();

		if (null != _close_event) { ///<有回调
			_close_event.Invoke();
			
		}
	}

	/// <summary>
	/// The open button is visible while auto-save is on, so clicking it turns auto-save off and
	/// swaps in the close button; SaveCloseClick does the reverse.
	/// </summary>
	public void SaveOpenClick() {
		GameControl.Instance.SetAutoSave(false);
		SetAutoSave(false);
	}

	public void SaveCloseClick() {
		GameControl.Instance.SetAutoSave(true);
		SetAutoSave(true);
	}

	void SpeedClick(int speed) {
		SetGameSpeed(speed);
		GameControl.Instance.SetSpeed(speed);
	}
	
	void SetAutoSave(bool flag) {
		if (flag) {
			if (SaveOpenBtn) {
				SaveOpenBtn.SetActive(true);
			}
			if (SaveCloseBtn) {
				SaveCloseBtn.SetActive(false);
			}
		} else {
			if (SaveOpenBtn) {
				SaveOpenBtn.SetActive(false);
			}
			if (SaveCloseBtn) {
				SaveCloseBtn.SetActive(true);
			}
		}
	}
	
	/// <summary>
	/// Only 1 highlights the normal button; any other value, such as 2, highlights the faster one.
	/// </summary>
	void SetGameSpeed(int speed) {
		if (1 == speed) {
			NorSpeedBtn.GetComponent<Image>().color = SpeedOnColor;
			AddSpeedBtn.GetComponent<Image>().color = SpeedOffColor;
		} else {
			NorSpeedBtn.GetComponent<Image>().color = SpeedOffColor;
			AddSpeedBtn.GetComponent<Image>().color = SpeedOnColor;
		}
	}
}
