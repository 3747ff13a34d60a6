/*
 * Runs a sponsorship panel that pays the school money after an ad. Show saves the stage state and
 * switches Work to Special while the panel is open. It then offers two ad buttons with their
 * amounts, pays at once when PayControl reports PayType.Advert as paid, or shows a disabled
 * message when the activity allows no sponsor. Hide restores the saved state. Each ad button first
 * checks AdsControl and then passes OnAdsCallback to it, which looks up the sponsor entry for the
 * ad type, sets the sponsor flag and adds the money.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using HeadMaster.Data;
using HeadMaster.Conf;
using HeadMaster.Base;

public class SponsorControl : MonoBehaviour
{
	private void Awake()
	{
		_call = null;
		// This is also set here, so a Hide before any Show restores the state current at Awake.
		_state = StageManager.Instance.State;
	}

	public void OnCloseClick()
	{
		if (_call != null)
		{
			_call();
		}
		Hide();
	}

	public void OnBigClick()
	{
		if (!AdsControl.Instance.CanReward())
		{
			ShowPrompt(ConfManager.Instance.PromptKeys["SponsorError1"]);
			return;
		}
		AdsControl.Instance.ShowReward(new AdsCallback(OnAdsCallback));
	}

	public void OnSmaClick()
	{
		if (!AdsControl.Instance.CanInsert())
		{
			ShowPrompt(ConfManager.Instance.PromptKeys["SponsorError1"]);
			return;
		}
		AdsControl.Instance.ShowInsert(new AdsCallback(OnAdsCallback));
	}

	public void SetContent(string info)
	{
		ContentText.text = info;
	}

	public void Show(UnityAction call_event)
	{
		gameObject.SetActive(true);
		_call = call_event;
		StageManager stage = StageManager.Instance;
		ConfManager conf = ConfManager.Instance;
		_state = stage.State;
		if (_state == StageState.Work)
		{
			stage.State = StageState.Special;
		}
		if (stage.SchoolInfo.ActivityInfo.CanSponsor())
		{
			if (PayControl.Instance.IsPay(PayType.Advert))
			{
				// This pays the rewarded-video amount without showing an ad.
				OnAdsCallback(AdsType.RewardedVideo);
				return;
			}
			int insert_money = 0;
			int reward_money = 0;
			int level;
			string name = conf.SchoolLevels[stage.SchoolInfo.Level].name;
			SchoolSponsor sponsorConf = GetSponsorConf(AdsType.Interstitial, out level);
			if (sponsorConf != null)
			{
				insert_money = sponsorConf.money;
			}
			sponsorConf = GetSponsorConf(AdsType.RewardedVideo, out level);
			if (sponsorConf != null)
			{
				reward_money = sponsorConf.money;
			}
			ShowPanel2(string.Format(conf.PromptKeys["SponsorSelect"], name, CommonTool.ValueToCStr(insert_money), name, CommonTool.ValueToCStr(reward_money)));
		}
		else
		{
			ShowPanel1(conf.PromptKeys["DisableSponsor"]);
		}
	}

	public void Hide()
	{
		_call = null;
		gameObject.SetActive(false);
		StageManager.Instance.State = _state;
	}

	private void ShowPanel1(string msg)
	{
		ContentText.text = msg;
		ButtonPanel1.SetActive(true);
		ButtonPanel2.SetActive(false);
	}

	private void ShowPanel2(string msg)
	{
		ContentText.text = msg;
		ButtonPanel1.SetActive(false);
		ButtonPanel2.SetActive(true);
	}

	private void ShowPrompt(string msg)
	{
		PromptText.gameObject.SetActive(true);
		PromptText.text = msg;
	}

	/// <summary>
	/// Interstitial maps to sponsor level 2 and rewarded video to 3, while any other type looks up
	/// -1. The result is null when the school level has no entry for that key.
	/// </summary>
	private SchoolSponsor GetSponsorConf(AdsType type, out int level)
	{
		level = -1;
		switch (type)
		{
		case AdsType.Interstitial:
			level = 2;
			break;
		case AdsType.RewardedVideo:
			level = 3;
			break;
		}
		SchoolInfo schoolInfo = StageManager.Instance.SchoolInfo;
		if (!ConfManager.Instance.SchoolSponsors[schoolInfo.Level].ContainsKey(level))
		{
			return null;
		}
		return ConfManager.Instance.SchoolSponsors[schoolInfo.Level][level];
	}

	private void OnAdsCallback(AdsType type)
	{
		int level;
		SchoolInfo schoolInfo = StageManager.Instance.SchoolInfo;
		SchoolSponsor sponsorConf = GetSponsorConf(type, out level);
		if (sponsorConf == null)
		{
			ShowPrompt(ConfManager.Instance.PromptKeys["SponsorError2"]);
			return;
		}
		schoolInfo.ActivityInfo.SponsorFlag = true;
		schoolInfo.IncreaseMoney(sponsorConf.money);
		// The prompt template gets GameControl.RandomSponsor's value for the level, then the
		// formatted amount.
		ShowPanel1(string.Format(sponsorConf.prompt, GameControl.Instance.RandomSponsor(level), CommonTool.ValueToCStr(sponsorConf.money)));
	}

	public Text ContentText;

	public Text PromptText;

	public GameObject ButtonPanel1;

	public GameObject ButtonPanel2;

	private StageState _state;

	private UnityAction _call;
}
