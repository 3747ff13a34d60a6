/*
 * School detail panel. ShowData fills the name, level, prestige, score, repute, money, free area
 * and headcounts from the current SchoolInfo. The prestige and point sub-panels open with no
 * callback, while the spread sub-panel receives ShowData as its close callback.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using HeadMaster.Conf;
using HeadMaster.Data;
using HeadMaster.Base;

/// <summary>
/// 学校详情：概况，并可打开名望、积分和宣传界面
/// </summary>
public class StatusControl : MonoBehaviour {
	public Text NameText;
	public Text LevelText;
	public Text PrestigeText;
	public Text ScoreText;
	public Text ReputeText;
	public Text MoneyText;
	public Text AreaText;
	public Text TeacherText;
	public Text StudentText;

	public PrestigeControl PrestigeControl;
	public PointControl PointControl;
	public SpreadControl SpreadControl;

	UnityAction _close_event;

	void Awake() {
		_close_event = null;
	}

	public void Show(UnityAction close_event) {
		gameObject.SetActive(true);
		_close_event = close_event;
		ShowData();
	}

	public void Hide() {
		gameObject.SetActive(false);
	}

	public void OnCloseClick() {
		Hide();
		if (null != _close_event) {
			_close_event();
		}
	}

	public void OnPrestigeClick() {
		// Passing null means closing the sub-panel leaves this panel's figures as they were.
		PrestigeControl.Show(null);
	}

	public void OnPointClick() {
		PointControl.Show(null);
	}

	public void OnSpreadClick() {
		// 宣传改变声誉，关闭后刷新
		SpreadControl.Show(ShowData);
	}

	void ShowData() {
		SchoolInfo si = StageManager.Instance.SchoolInfo;

		NameText.text = si.Name;
		LevelText.text = ConfManager.Instance.SchoolLevels[si.Level].name;
		PrestigeText.text = si.Prestige.ToString();
		// Score comes from a CalcScore call on each refresh.
		ScoreText.text = si.CalcScore().ToString();
		// Shows the number followed by the name of the matching repute tier in full-width
		// brackets.
		ReputeText.text = si.Repute + "（" + ConfManager.Instance.GetSchoolRepute(si.Repute).name + "）";
		MoneyText.text = si.Money.ValueToCStr();
		// 剩余面积/总面积
		AreaText.text = (si.Area - si.HardwareInfo.GetUseArea()) + "/" + si.Area;
		TeacherText.text = si.TeacherInfo.TotalCount + "人";
		// The student count uses TotalCount1, the same figure IsOut compares against building
		// capacity.
		StudentText.text = si.StudentInfo.TotalCount1 + "人";
	}
}
