/*
 * Drives the in-stage menu: it toggles the main menu and its five submenus and opens the detail
 * controls they lead to. It also follows StageManager state changes to enable or disable the menu
 * button. Before a detail control opens, HidePanel records which menu panels were visible and
 * hides them. Each control gets OnPanelClose as its close callback, which restores that record
 * through ShowPanel. It also saves the game and uploads a score summary, showing the server's rank
 * in a prompt. The sponsor button stays disabled while the sponsor panel is open.
 */
using UnityEngine;
using HeadMaster.Conf;
using HeadMaster.Data;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;

public class HandleControl : MonoBehaviour {
	public Button AddButton;
	// 游戏菜单界面
	public GameObject MenuObj;
	public GameObject MenuPanel;
	// 游戏菜单子界面
	public GameObject SchoolPanel;
	public GameObject TeacherPanel;
	public GameObject StudentPanel;
	public GameObject HardwarePanel;
	public GameObject SystemPanel;
    // 活动菜单按钮
    public GameObject ActiveButton;
	// 子界面
    public EmployControl EmployControl;
    public TdetailControl TdetailControl;
    public TstateControl TstateControl;
    public TwageControl TwageControl;
    public TretireControl TretireControl;
    public ThelpControl ThelpControl;
    public SdetailControl SdetailControl;
    public SstateControl SstateControl;
    public ScourseControl ScourseControl;
    public HdetailControl HdetailControl;
    public HstateControl HstateControl;
    public HbuildControl HbuildControl;
    public HkeepControl HkeepControl;
    public HhelpControl HhelpControl;
    public StatusControl StatusControl;
    public PolicyControl PolicyControl;
    public CorporControl CorporControl;
	public PastControl PastControl;
    public BudgetControl BudgetControl;
    public SponsorControl SponsorControl;
    public AchieveControl AchieveControl;
    public SetupControl SetupControl;
    public RankControl RankControl;
    public VersionControl VersionControl;
    public ActiveControl ActiveControl;
    public Active1Control Active1Control;
	// 记录界面
	private Dictionary<GameObject,bool> _panel_record;

	/// <summary>
	/// Subscribes to state changes and runs the handler once, so the menu button matches the
	/// current state at once; StageManager.Instance must already exist here.
	/// </summary>
	void Awake()
	{
        _panel_record = new Dictionary<GameObject, bool>();
        // 监听游戏状态
        StageManager.Instance.OnStateChange += OnStateChange;
        OnStateChange();
        // 显示活动按钮
        if (InfoControl.Instance.CanActive)
        {
            ActiveButton.SetActive(true);
        }
        else
        {
            ActiveButton.SetActive(false);
        }
	}

	void Start()
	{
        // 隐藏所有界面
        HidePanel();
	}

    #region 监听游戏状态
    // 改变游戏状态
    private void OnStateChange()
    {
        // Guide, Popup and Special disable the menu button and hide its first child. Init does the
        // same and also clears the record and hides all menu panels, so a later ShowPanel restores
        // nothing. Every other state re-enables the button.
        switch (StageManager.Instance.State)
        {
            case StageState.Guide:
            case StageState.Popup:
            case StageState.Special:
                MenuObj.transform.GetChild(0).gameObject.SetActive(false);
                MenuObj.GetComponent<Button>().enabled = false;
                break;
            case StageState.Init:
                _panel_record.Clear();
                MenuPanel.SetActive(false);
				SchoolPanel.SetActive(false);
				TeacherPanel.SetActive(false);
				StudentPanel.SetActive(false);
				HardwarePanel.SetActive(false);
				SystemPanel.SetActive(false);
                MenuObj.transform.GetChild(0).gameObject.SetActive(false);
                MenuObj.GetComponent<Button>().enabled = false;
                break;
            default:
                MenuObj.transform.GetChild(0).gameObject.SetActive(true);
                MenuObj.GetComponent<Button>().enabled = true;
                break;
        }
    }
    #endregion

    // 隐藏所有界面
    private void HidePanel()
    {
        // Clear is required because Dictionary.Add throws on a duplicate key, and HidePanel runs
        // before every detail control opens.
        _panel_record.Clear();
        _panel_record.Add(MenuPanel, MenuPanel.activeSelf);
        _panel_record.Add(SchoolPanel, SchoolPanel.activeSelf);
        _panel_record.Add(TeacherPanel, TeacherPanel.activeSelf);
        _panel_record.Add(StudentPanel, StudentPanel.activeSelf);
        _panel_record.Add(HardwarePanel, HardwarePanel.activeSelf);
        _panel_record.Add(SystemPanel, SystemPanel.activeSelf);
        MenuPanel.SetActive(false);
        SchoolPanel.SetActive(false);
        TeacherPanel.SetActive(false);
        StudentPanel.SetActive(false);
        HardwarePanel.SetActive(false);
        SystemPanel.SetActive(false);
    }

    // 显示界面
    private void ShowPanel()
    {
        // With an empty record, for example after Init, nothing is shown again.
        foreach (var item in _panel_record)
        {
            item.Key.SetActive(item.Value);
        }
    }

	// 设置菜单界面
	private void SetPanel(GameObject panel)
	{
		// The state is read before the submenus are hidden, so clicking an open submenu closes it.
		// Clicking a different one closes the first and opens the second. MenuPanel is not in the
		// hide list, so toggling the menu leaves the submenus hidden.
		bool flag = panel.activeSelf;
		SchoolPanel.SetActive(false);
		TeacherPanel.SetActive(false);
		StudentPanel.SetActive(false);
		HardwarePanel.SetActive(false);
		SystemPanel.SetActive(false);
		if (true == flag)
		{
			panel.SetActive(false);
		}
		else
		{
			panel.SetActive(true);
		}
		// The stage is paused while MenuPanel is visible and set to Work once it is closed.
		if (MenuPanel.activeSelf)
		{
			StageManager.Instance.State = StageState.Pause;
		}
		else
		{
			StageManager.Instance.State = StageState.Work;
		}
	}

    #region 菜单按钮事件
	public void OnSaveClick()
	{
        // Saves locally first and then uploads a summary to the server.
        StageManager.Instance.SaveData(false);
        ServerSave();
	}
	public void OnMenuClick()
	{
		SetPanel(MenuPanel);
	}
    public void OnShareClick()
    {
    }
	public void OnSchoolClick()
	{
		SetPanel(SchoolPanel);
	}
	public void OnTeacherClick()
	{
		SetPanel(TeacherPanel);
	}
	public void OnStudentClick()
	{
		SetPanel(StudentPanel);
	}
	public void OnHardwareClick()
	{
		SetPanel(HardwarePanel);
	}
	public void OnSystemClick()
	{
		SetPanel(SystemPanel);
	}
    #endregion

    #region 学校菜单事件
	/// <summary>
	/// Every menu handler from here on follows the same pattern: hide and record the menu panels,
	/// then open the control with OnPanelClose so they return when it closes.
	/// </summary>
	public void OnDetailClick()
	{
        HidePanel();
        StatusControl.Show(OnPanelClose);
	}
    public void OnCorporClick()
    {
        HidePanel();
        CorporControl.Show(OnPanelClose);
    }
    public void OnPolicyClick()
    {
        HidePanel();
        PolicyControl.Show(OnPanelClose);
    }
	public void OnPastClick()
	{
        HidePanel();
        PastControl.Show(OnPanelClose);
	}
    public void OnBudgetClick()
    {
        HidePanel();
        BudgetControl.Show(OnPanelClose);
    }
    public void OnAchieveClick()
    {
        HidePanel();
        AchieveControl.Show(OnPanelClose);
    }
    #endregion

    #region 教职工菜单事件
	public void OnEmployClick()
	{
        HidePanel();
        EmployControl.Show(OnPanelClose);
	}
    public void OnTdetailClick()
    {
        HidePanel();
        TdetailControl.Show(OnPanelClose);
    }
    public void OnTstateClick()
    {
        HidePanel();
        TstateControl.Show(OnPanelClose);
    }
    public void OnTwageClick()
    {
        HidePanel();
        TwageControl.Show(OnPanelClose);
    }
    public void OnRetireClick()
    {
        HidePanel();
        TretireControl.Show(OnPanelClose);
    }
    public void OnThelpClick()
    {
        HidePanel();
        ThelpControl.Show(OnPanelClose);
    }
    #endregion

    #region 学生菜单事件
    public void OnSdetailClick()
    {
        HidePanel();
        SdetailControl.Show(OnPanelClose);
    }
    public void OnSstateClick()
    {
        HidePanel();
        SstateControl.Show(OnPanelClose);
    }
    public void OnScourseClick()
    {
        HidePanel();
        ScourseControl.Show(OnPanelClose);
    }
    #endregion

    #region 硬件菜单事件
    public void OnHdetailClick()
    {
        HidePanel();
        HdetailControl.Show(OnPanelClose);
    }
    public void OnHstateClick()
    {
        HidePanel();
        HstateControl.Show(OnPanelClose);
    }
    public void OnHbuildClick()
    {
        HidePanel();
        HbuildControl.Show(OnPanelClose);
    }
    public void OnHkeepClick()
    {
        HidePanel();
        HkeepControl.Show(OnPanelClose);
    }
    public void OnHhelpClick()
    {
        HidePanel();
        HhelpControl.Show(OnPanelClose);
    }
    #endregion

    #region 系统菜单事件
    public void OnSetupClick()
    {
        HidePanel();
        SetupControl.Show(OnPanelClose);
    }
    public void OnRankClick()
    {
        HidePanel();
        RankControl.Show(OnPanelClose);
    }
    public void OnVersionClick()
    {
        HidePanel();
        VersionControl.Show(OnPanelClose);
    }
    public void OnActiveClick()
    {
        HidePanel();
        ActiveControl.Show(OnPanelClose);
    }
    public void OnActive1Click()
    {
        HidePanel();
        Active1Control.Show(OnPanelClose);
    }
    public void OnForumClick()
    {
        Application.OpenURL(InfoControl.Instance.ForumUrl);
    }
	public void OnExitClick()
	{
		// Sets the stage state to Init, hides the banner and returns to the start panel through
		// GameControl.Home.
		StageManager.Instance.State = StageState.Init;
        AdsControl.Instance.HideBanner();
		GameControl.Instance.Home();
	}
    #endregion

    public void OnAddClick()
    {
        // The button stays disabled until SponsorControl calls OnSponsorClose, so the panel cannot
        // be opened twice.
        AddButton.enabled = false;
        SponsorControl.Show(OnSponsorClose);
    }

    // 子界面关闭的回调
    public void OnPanelClose()
    {
        ShowPanel();
    }

    // 分享成功后的回调
    private void OnShareCall()
    {
        // The reward is the share_add value of the school's current level in the level config.
        int reward = ConfManager.Instance.SchoolLevels[StageManager.Instance.SchoolInfo.Level].share_add;
        StageManager.Instance.SchoolInfo.IncreaseRepute(reward);
    }

    // 联网数据保存
    private void ServerSave()
    {
        // The query carries the platform and game ids and the URL-escaped school name. It also
        // sends prestige, score, money and area as record1 to record4, and the encoded game time.
        // The user key joins the device id and the DataManager ident with a hyphen, and the app
        // version comes last.
        SchoolInfo info = StageManager.Instance.SchoolInfo;
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        builder.Append("http://yxzm.example:8080/yxzm/game.php");
        builder.Append("?plat_id=");
        builder.Append(GameConfig.PlatID);
        builder.Append("&game_id=");
        builder.Append(GameConfig.GameID);
        builder.Append("&user_name=");
        // Escaping is needed because the school name can contain spaces or non-ASCII characters
        // that would break the query string.
        builder.Append(WWW.EscapeURL(info.Name));
        builder.Append("&record1=");
        builder.Append(info.Prestige);
        builder.Append("&record2=");
        builder.Append(info.CalcScore());
        builder.Append("&record3=");
        builder.Append(info.Money);
        builder.Append("&record4=");
        builder.Append(info.Area);
        builder.Append("&user_time=");
        builder.Append(StageManager.Instance.TimeManager.EncodeTime());
        builder.Append("&user_key=");
        builder.Append(SystemInfo.deviceUniqueIdentifier);
        builder.Append("-");
        builder.Append(GameControl.Instance.DataManager.GetIdent());
        builder.Append("&version=");
        builder.Append(Application.version);
        HttpService.Instance.AsyncGet(builder.ToString(), OnSaveCall);
    }

    // 上传数据回调
    private void OnSaveCall(bool flag, string data)
    {
        if (true == flag)
        {
            try
            {
                // A non-zero code is ignored. A missing or non-numeric code, rank or win field
                // throws, which is caught and logged, so no prompt appears.
                Hashtable table = MiniJson.jsonDecode(data) as Hashtable;
                int code = int.Parse(table["code"].ToString());
                // 成功回调
                if (0 == code)
                {
                    string name = StageManager.Instance.SchoolInfo.Name;
                    int rank = int.Parse(table["rank"].ToString());
                    int win = int.Parse(table["win"].ToString());

                    // 添加排名提示
                    StageManager.Instance.ShowControl.AppendPrompt(string.Format(ConfManager.Instance.PromptKeys["RankPrompt"], name, rank, win), 1);
                }
            }
            catch (System.Exception e) { Debug.LogError(e.Message); }
        }
    }

    private void OnSponsorClose()
    {
        AddButton.enabled = true;
    }
}
