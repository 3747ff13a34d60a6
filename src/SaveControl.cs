/*
 * Drives a save-slot screen made of an auto-save slot and one row per child of ListPanel, where
 * child i shows slot i + 1 from GameControl.Instance.DataManager. Show hides the confirm and
 * warning panels, stores the close callback and repaints every row. Each repaint strips and
 * re-adds button listeners, so handlers never pile up across openings. Reopen and delete ask for
 * confirmation in NextPanel, failed loads open WarnPanel, and loading or creating a game calls
 * OnCloseClick first.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SaveControl : MonoBehaviour
{
	public GameObject ListPanel;
	public GameObject AutoPanel;
	public GameObject NextPanel;
	public GameObject WarnPanel;
	public Text NContentText;
	public Text WContentText;
	public Button NCancelButton;
	public Button NConfirmButton;
	public Button WConfirmButton;

	/// <summary>
	/// Callback set by Show and run by OnCloseClick after hiding; while it is null, closing only
	/// hides the screen.
	/// </summary>
	UnityAction _close_event;

	void Awake()
	{
		this._close_event = null;
	}

	public void Show(UnityAction close_event)
	{
		this.NextPanel.SetActive(false);
		this.WarnPanel.SetActive(false);
		this.gameObject.SetActive(true);
		this._close_event = close_event;
		this.ShowAutoData();
		this.ShowListData();
	}

	public void Hide()
	{
		this.gameObject.SetActive(false);
	}

	public void OnCloseClick()
	{
		this.Hide();
		if (this._close_event != null) {
			this._close_event();
		}
	}

	void ShowAutoData()
	{
		// The auto panel's children are read by position: 0 is the empty-slot placeholder, 1 the
		// name, 2 the date and 3 the continue button.
		var textObj1 = this.AutoPanel.transform.GetChild(0);
		var textObj2 = this.AutoPanel.transform.GetChild(1);
		var textObj3 = this.AutoPanel.transform.GetChild(2);
		var buttonObj = this.AutoPanel.transform.GetChild(3);
		var text1 = textObj1.GetComponent<Text>();
		var text2 = textObj2.GetComponent<Text>();
		var text3 = textObj3.GetComponent<Text>();
		var button = buttonObj.GetComponent<Button>();

		// Cleared before the branch, so an empty slot leaves the button with no handler and a
		// filled slot gets exactly one.
		button.onClick.RemoveAllListeners();

		var item = GameControl.Instance.DataManager.GetAuto();
		if (item == null) {
			textObj1.gameObject.SetActive(true);
			textObj2.gameObject.SetActive(false);
			textObj3.gameObject.SetActive(false);
			buttonObj.gameObject.SetActive(false);
		}
		else {
			text2.text = item.Name;
			text3.text = item.Year + "年" + item.Month + "月" + item.Day + "日";
			textObj1.gameObject.SetActive(false);
			textObj2.gameObject.SetActive(true);
			textObj3.gameObject.SetActive(true);
			buttonObj.gameObject.SetActive(true);
			button.onClick.AddListener(OnContinueAutoClick);
		}
	}

	void ShowListData()
	{
		// Row i maps to slot id i + 1, so slot ids start at 1 and the number of rows shown equals
		// ListPanel's child count.
		for (var i = 0; i < this.ListPanel.transform.childCount; i++) {
			var ch = this.ListPanel.transform.GetChild(i);
			this.SetListItem(i, ch);
		}
	}

	/// <summary>
	/// Row children by position: 0 name, 1 date, 2 empty placeholder, 3 continue, 4 reopen, 5
	/// delete, 6 create. It always returns true, and the callers ignore the result.
	/// </summary>
	bool SetListItem(int index, Transform form)
	{
		var textObj1 = form.GetChild(0);
		var textObj2 = form.GetChild(1);
		var textObj3 = form.GetChild(2);
		var buttonObj1 = form.GetChild(3);
		var buttonObj2 = form.GetChild(4);
		var buttonObj3 = form.GetChild(5);
		var buttonObj4 = form.GetChild(6);
		var text1 = textObj1.GetComponent<Text>();
		var text2 = textObj2.GetComponent<Text>();
		var text3 = textObj3.GetComponent<Text>();
		var button1 = buttonObj1.GetComponent<Button>();
		var button2 = buttonObj2.GetComponent<Button>();
		var button3 = buttonObj3.GetComponent<Button>();
		var button4 = buttonObj4.GetComponent<Button>();

		button1.onClick.RemoveAllListeners();
		button2.onClick.RemoveAllListeners();
		button3.onClick.RemoveAllListeners();
		button4.onClick.RemoveAllListeners();
		
		var item = GameControl.Instance.DataManager.Get(index + 1);
		if (item == null) {
			textObj1.gameObject.SetActive(false);
			textObj2.gameObject.SetActive(false);
			textObj3.gameObject.SetActive(true);
			buttonObj1.gameObject.SetActive(false);
			buttonObj2.gameObject.SetActive(false);
			buttonObj3.gameObject.SetActive(false);
			buttonObj4.gameObject.SetActive(true);
			button4.onClick.AddListener(() => OnCreateClick(index + 1));
		}
		else {
			text1.text = item.Name;
			text2.text = item.Year + "年" + item.Month + "月" + item.Day + "日";
			textObj1.gameObject.SetActive(true);
			textObj2.gameObject.SetActive(true);
			textObj3.gameObject.SetActive(false);
			buttonObj1.gameObject.SetActive(true);
			buttonObj2.gameObject.SetActive(true);
			buttonObj3.gameObject.SetActive(true);
			buttonObj4.gameObject.SetActive(false);
			// Continue, reopen and delete are wired only for a filled slot, which is why
			// OnReopenClick and OnDeleteClick read item.Name without a null check.
			button1.onClick.AddListener(() => OnContinueClick(index + 1));
			button2.onClick.AddListener(() => OnReopenClick(index + 1));
			button3.onClick.AddListener(() => OnDeleteClick(index + 1));
		}
		form.gameObject.SetActive(true);

		return true;
	}

	void OnContinueClick(int ident)
	{
		// Any failure falls through to the warning panel instead of starting a game: an exception
		// while loading or decoding, a missing slot, or data that does not decode to a Hashtable.
		try {
			var manager = GameControl.Instance.DataManager;
			var str_data = manager.Load(ident);
			var item = manager.Get(ident);
			var data = MiniJson.jsonDecode(str_data) as Hashtable;
			if (item != null && data != null) {
				// Closing comes first, so the stored callback runs before
				// GameControl.Instance.Load receives the save.
				this.OnCloseClick();
				GameControl.Instance.Load(item, data);
				return;
			}
		}
		catch (Exception e) {
			Debug.LogError(e.Message);
		}
		
		this.WConfirmButton.onClick.RemoveAllListeners();
		this.WConfirmButton.onClick.AddListener(OnWarnConfirm);
		this.WarnPanel.SetActive(true);
	}

	void OnContinueAutoClick()
	{
		try {
			var manager = GameControl.Instance.DataManager;
			// Same flow as OnContinueClick, but reading the auto-save slot.
			var str_data = manager.LoadAuto();
			var item = manager.GetAuto();
			var data = MiniJson.jsonDecode(str_data) as Hashtable;
			if (item != null && data != null) {
				this.OnCloseClick();
				GameControl.Instance.Load(item, data);
				return;
			}
		}
		catch (Exception e) {
			Debug.LogError(e.Message);
		}

		this.WConfirmButton.onClick.RemoveAllListeners();
		this.WConfirmButton.onClick.AddListener(OnWarnConfirm);
		this.WarnPanel.SetActive(true);
	}


	void OnReopenClick(int ident)
	{
		var item = GameControl.Instance.DataManager.Get(ident);

		this.NContentText.text = string.Format("确认重开{0}存档吗？", item.Name);
		this.NCancelButton.onClick.RemoveAllListeners();
		this.NConfirmButton.onClick.RemoveAllListeners();
		this.NCancelButton.onClick.AddListener(OnNextCancel);
		// flag true marks a reopen; OnDeleteClick passes false to the same confirmation handler.
		this.NConfirmButton.onClick.AddListener(() => OnNextConfirm(ident, true));
		this.NextPanel.SetActive(true);
	}

	void OnDeleteClick(int ident)
	{
		var item = GameControl.Instance.DataManager.Get(ident);

		this.NContentText.text = string.Format("确认删除{0}存档吗？", item.Name);
		this.NCancelButton.onClick.RemoveAllListeners();
		this.NConfirmButton.onClick.RemoveAllListeners();
		this.NCancelButton.onClick.AddListener(OnNextCancel);
		this.NConfirmButton.onClick.AddListener(() => OnNextConfirm(ident, false));
		this.NextPanel.SetActive(true);
	}

	void OnCreateClick(int ident)
	{
		this.OnCloseClick();
		GameControl.Instance.Create(ident);
	}

	void OnNextCancel()
	{
		this.NextPanel.SetActive(false);
	}

	void OnNextConfirm(int ident, bool flag)
	{
		// Reopen deletes the slot and then creates a new game under the same id, which also closes
		// the whole screen.
		if (flag) {
			GameControl.Instance.DataManager.Del(ident);
			this.OnCreateClick(ident);
			this.NextPanel.SetActive(false);
		}
		else {
			// Delete converts the slot id back to its row (slot 3 is child 2) and repaints only
			// that row with whatever Get returns after Del.
			var index = ident - 1;
			GameControl.Instance.DataManager.Del(ident);
			this.SetListItem(index, this.ListPanel.transform.GetChild(index));
			this.NextPanel.SetActive(false);
		}
	}

	void OnWarnConfirm()
	{
		this.WarnPanel.SetActive(false);
	}
}
