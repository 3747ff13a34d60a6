/*
 * Drives a status bar: the Refresh methods write the date, name, money, school level with prestige
 * and head counts into Text fields, while Update feeds a scrolling prompt line. On each frame,
 * unless a prompt is already scrolling or the stage is in Prepare, it first takes messages queued
 * by AppendPrompt and shows them in red, and otherwise takes the next configured message from
 * ConfManager. _prompt_flag stays set while the AysncPrompt coroutine runs and is cleared when it
 * ends, so only one prompt scrolls at a time. ResetPrompt clears the queue, index and flag and
 * stops the coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using HeadMaster.Base;
using HeadMaster.Conf;
using HeadMaster.Data;

public class ShowControl : MonoBehaviour
{
	private void Awake()
	{
		_prompt_index = 0;
		_prompt_flag = false;
		_prompt_coroutine = null;
		_prompt_queue = new Queue<string>();
		// The school label's width is used as the strip width; AysncPrompt starts and ends the
		// scroll at half of it plus half the text width from centre.
		_prompt_width = SchoolText.gameObject.GetComponent<RectTransform>().sizeDelta.x;
		ShareObj.SetActive(false);
		PowerObj.SetActive(true);
		ActiveObj.SetActive(false);
		GroupText.text = "QQ群：123456789 公众号：示例团队";
	}

	private void Update()
	{
		ShowPrompt();
	}

	public void ResetPrompt()
	{
		_prompt_index = 0;
		_prompt_flag = false;
		_prompt_queue.Clear();
		if (_prompt_coroutine != null)
		{
			StopCoroutine(_prompt_coroutine);
			_prompt_coroutine = null;
		}
	}

	public void RefreshTime(int year, int month, int day)
	{
		YearText.text = year.ToString();
		MonthText.text = month.ToString();
		DayText.text = day.ToString();
	}

	public void RefreshName(string name)
	{
		NameText.text = name;
	}

	public void RefreshMoney(long money)
	{
		MoneyText.text = CommonTool.ValueToCStr(money);
	}

	public void RefreshSchool(int prestige)
	{
		string name = ConfManager.Instance.SchoolLevels[StageManager.Instance.SchoolInfo.Level].name;
		SchoolText.text = name + "（" + prestige.ToString() + "）";
	}

	public void RefreshTeacher(int count)
	{
		TeacherText.text = count.ToString() + "人";
	}

	public void RefreshStudent(int count)
	{
		StudentText.text = count.ToString() + "人";
	}

	/// <summary>
	/// This tops up rather than appends, because count is how many copies should be waiting. With 1
	/// copy of msg queued and count 3, two more are added; with 3 or more already queued, none are.
	/// </summary>
	public void AppendPrompt(string msg, int count)
	{
		int queued = 0;
		foreach (string text in _prompt_queue)
		{
			if (msg == text)
			{
				queued++;
			}
		}
		for (int i = queued; i < count; i++)
		{
			_prompt_queue.Enqueue(msg);
		}
	}

	public void HideAuthor()
	{
		AuthorText.gameObject.SetActive(false);
	}

	private void ShowPrompt()
	{
		if (_prompt_flag)
		{
			return;
		}
		// Prompts are held back during Prepare, so queued messages wait until the stage leaves
		// that state.
		if (StageManager.Instance.State == StageState.Prepare)
		{
			return;
		}
		if (_prompt_queue.Count > 0)
		{
			ShowPrompt(_prompt_queue.Dequeue(), true);
			return;
		}
		PromptMsg promptConf = GetPromptConf();
		if (promptConf != null)
		{
			ShowPrompt(promptConf.info, promptConf.important != 0);
		}
	}

	/// <summary>
	/// Cycles the configured list from _prompt_index, wrapping to 0, and skips entries whose show
	/// is 0. If none are shown, the loop ends after one pass over the list, and the last entry
	/// checked is returned even with show 0.
	/// </summary>
	private PromptMsg GetPromptConf()
	{
		PromptMsg result = null;
		int checked_count = 0;
		// checked_count caps the scan at one full pass. An empty list returns null, and the caller
		// then shows nothing.
		while (_prompt_index < ConfManager.Instance.PromptMsgs.Count && checked_count++ < ConfManager.Instance.PromptMsgs.Count)
		{
			result = ConfManager.Instance.PromptMsgs[_prompt_index];
			_prompt_index++;
			if (_prompt_index == ConfManager.Instance.PromptMsgs.Count)
			{
				_prompt_index = 0;
			}
			if (result.show != 0)
			{
				return result;
			}
		}
		return result;
	}

	private void ShowPrompt(string msg, bool important)
	{
		_prompt_flag = true;
		_prompt_coroutine = StartCoroutine(AysncPrompt(msg, important));
	}

	public IEnumerator AysncPrompt(string msg, bool important)
	{
		Text text = PromptObj.GetComponent<Text>();
		text.text = msg;
		if (important)
		{
			text.color = Color.red;
		}
		else
		{
			text.color = Color.black;
		}
		yield return null;
		float new_width = PromptObj.GetComponent<RectTransform>().sizeDelta.x;
		// xpoint places the text just past the right edge. With strip width 400 and text width
		// 200, it starts at x 300 and moves left by MoveSpeed every MoveTime seconds until it
		// passes -300.
		float xpoint = _prompt_width / 2f + new_width / 2f;
		float mpoint = xpoint;
		PromptObj.transform.localPosition = new Vector3(mpoint, PromptObj.transform.localPosition.y, PromptObj.transform.localPosition.z);
		yield return null;
		while (mpoint > -xpoint)
		{
			mpoint -= MoveSpeed;
			PromptObj.transform.localPosition = new Vector3(mpoint, PromptObj.transform.localPosition.y, PromptObj.transform.localPosition.z);
			yield return new WaitForSeconds(MoveTime);
		}
		// The text is parked far to the right, and the flag stays set for one more second, so the
		// next prompt starts after a pause.
		PromptObj.transform.localPosition = new Vector3(_prompt_width * 10f + xpoint, PromptObj.transform.localPosition.y, PromptObj.transform.localPosition.z);
		yield return new WaitForSeconds(1f);
		_prompt_flag = false;
		yield break;
	}

	private void FinishPrompt()
	{
		_prompt_flag = false;
	}

	public Text YearText;

	public Text MonthText;

	public Text DayText;

	public Text NameText;

	public Text MoneyText;

	public Text SchoolText;

	public Text TeacherText;

	public Text StudentText;

	public Text GroupText;

	public Text AuthorText;

	public GameObject PromptObj;

	public GameObject ShareObj;

	public GameObject PowerObj;

	public GameObject ActiveObj;

	public float MoveSpeed = 8f;

	public float MoveTime = 0.03f;

	private bool _prompt_flag;

	private int _prompt_index;

	private float _prompt_width;

	private Queue<string> _prompt_queue;

	private Coroutine _prompt_coroutine;
}
