/*
 * Runs a panel that offers a money grant sized by the current school level. Show stores a break
 * callback and a seek callback and writes the grant into ContentText, and Hide clears both
 * callbacks and deactivates the panel. The break button runs its callback before hiding, so that
 * callback still sees the panel active. The seek and shade buttons only write a prompt message
 * into PromptText.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using HeadMaster.Base;
using HeadMaster.Data;
using HeadMaster.Conf;

public class SeekControl : MonoBehaviour
{
	/// <summary>
	/// Starts with no grant, no callbacks and the shade panel hidden, so a break click before Show
	/// has nothing to run.
	/// </summary>
	private void Awake()
	{
		_seek_money = 0;
		_break_call = null;
		_seek_call = null;
		ShadePanel.SetActive(false);
	}

	public void OnBreakClick()
	{
		if (_break_call != null)
		{
			_break_call();
		}
		Hide();
	}

	public void OnSeekClick()
	{
		ShowPrompt(ConfManager.Instance.PromptKeys["SeekError1"]);
	}

	public void OnShadeClick()
	{
		ShowPrompt(ConfManager.Instance.PromptKeys["PayError3"]);
	}

	/// <summary>
	/// The grant is the larger of least_money and the level's seek_money, e.g. 500 against a level
	/// value of 300 gives 500.
	/// </summary>
	public void Show(UnityAction break_event, UnityAction seek_event, int least_money)
	{
		gameObject.SetActive(true);
		_break_call = break_event;
		_seek_call = seek_event;
		ConfManager instance = ConfManager.Instance;
		// The school level is used directly as an index or key of SchoolLevels, so it must exist
		// there or this lookup throws.
		SchoolLevel schoolLevel = instance.SchoolLevels[StageManager.Instance.SchoolInfo.Level];
		if (least_money > schoolLevel.seek_money)
		{
			_seek_money = least_money;
		}
		else
		{
			_seek_money = schoolLevel.seek_money;
		}
		ContentText.text = string.Format(instance.PromptKeys["SeekDesc"], schoolLevel.name, CommonTool.ValueToCStr(_seek_money));
	}

	public void Hide()
	{
		_break_call = null;
		_seek_call = null;
		gameObject.SetActive(false);
	}

	private void ShowPrompt(string msg)
	{
		PromptText.text = msg;
		PromptText.gameObject.SetActive(true);
	}

	private void OnCallback(PayResult type)
	{
		ShadePanel.SetActive(false);
		switch (type)
		{
		case PayResult.SeekSuccess:
			StageManager.Instance.SchoolInfo.IncreaseMoney(_seek_money);
			StageManager.Instance.SaveData(false);
			StageManager.Instance.SaveData(true);
			if (_seek_call != null)
			{
				_seek_call();
			}
			Hide();
			break;
		case PayResult.BuyError:
			ShowPrompt(ConfManager.Instance.PromptKeys["PayError1"]);
			break;
		}
	}

	public Text ContentText;

	public Text PromptText;

	public GameObject ShadePanel;

	private int _seek_money;

	private UnityAction _break_call;

	private UnityAction _seek_call;
}
