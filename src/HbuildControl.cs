/*
 * Runs the hardware screen: a list row for each configured hardware kind, plus two panels, one for
 * building units and one for expanding the school's area. Remaining area lives in RestAreaText. It
 * is recomputed after every build or expansion, and the build check parses it back from that text.
 * Dropdown choices are matched back to config by their caption text: level names for building,
 * area keys for expansion. OnCloseClick hides the screen and calls the callback given to Show.
 */
using UnityEngine;
using UnityEngine.UI;
using HeadMaster.Conf;
using HeadMaster.Data;
using HeadMaster.Base;

public class HbuildControl : MonoBehaviour {
    public ListControl ListControl;
    public BudgetControl BudgetControl;
    public Text RestAreaText;
    public GameObject ExpendPanel;
    public GameObject CreatePanel;
    public Dropdown ELevelDrop;
    public Text ECostText;
    public Text EPromptText;
    public Dropdown CLevelDrop;
    public Text CCostText;
    public Text CPromptText;
    public Text CTitleText;
    public Text CAreaText;
    public InputField CCountInput;
    public Button EConfirmButton;
    public Button ECancelButton;
    public Button CConfirmButton;
    public Button CCancelButton;

    private UnityEngine.Events.UnityAction _close_event;

    void Awake() {
        _close_event = null;
        CreatePanel.SetActive(false);
        ExpendPanel.SetActive(false);
    }

    public void Show(UnityEngine.Events.UnityAction close_event) {
        SchoolInfo school_info = StageManager.Instance.SchoolInfo;

        gameObject.SetActive(true);
        _close_event = close_event;
        // Remaining area is total area minus used area, written as a plain integer because
        // OnBuildConfirm reads it back with int.Parse.
        RestAreaText.text = (school_info.Area - school_info.HardwareInfo.GetUseArea()).ToString();

        // LoadData passes a running row index and total height by reference, and ShowData adds one
        // row per kind to both.
        ListControl.LoadData(delegate(ref int index, ref float height) {
            ShowData(ref index, ref height);
        });
    }

    public void Hide() {
        gameObject.SetActive(false);
    }

    public void OnCloseClick() {
        Hide();
        if (_close_event != null) {
            _close_event();
        }
    }

    public void OnExpandClick() {
        ShowExpandData();
    }

    private void ShowData(ref int index, ref float height) {
        foreach (HardwareKind item in ConfManager.Instance.HardwareKinds.Values) {
            ShowItem(index, item, ref height);

            index += 1;
        }
    }

    /// <summary>
    /// The row's children are used by position: name, count, capacity, then the build button. A
    /// negative capacity shows a fixed label; otherwise capacity times count is shown, e.g. 30 × 4
    /// = 120.
    /// </summary>
    private void ShowItem(int index, HardwareKind conf, ref float height) {
        SchoolInfo school_info = StageManager.Instance.SchoolInfo;
        int count = school_info.HardwareInfo.GetHardwareCount(conf.kind, true);
        Transform child = ListControl.GetChild(index, "Prefab/HbuildItem");
        Text name_text = child.GetChild(0).GetComponent<Text>();
        Text count_text = child.GetChild(1).GetComponent<Text>();
        Text capacity_text = child.GetChild(2).GetComponent<Text>();
        Button build_button = child.GetChild(3).GetComponent<Button>();

        name_text.text = conf.name;
        count_text.text = count.ToString();
        if (conf.capacity < 0) {
            capacity_text.text = "不限";
        }
        else {
            capacity_text.text = (conf.capacity * count).ToString();
        }

        // Clearing first means a button reused by a later LoadData keeps only the handler for its
        // current kind.
        build_button.onClick.RemoveAllListeners();
        build_button.onClick.AddListener(delegate () {
            OnBuildClick(conf.kind);
        });

        child.gameObject.SetActive(true);
        // Each row's height is added to the running total handed back through LoadData.
        height += child.GetComponent<RectTransform>().sizeDelta.y;
    }

    private void OnBuildClick(int kind) {
        ShowBuildData(kind);
    }

    public void OnBudgetClick() {
        BudgetControl.Show(null);
    }

    /// <summary>
    /// Fills the level dropdown in config order with the first level preselected, and sets the
    /// count to 1.
    /// </summary>
    private void ShowBuildData(int kind) {
        bool first = false;
        HardwareKind conf = ConfManager.Instance.HardwareKinds[kind];
        CTitleText.text = "建造" + conf.name;
        CAreaText.text = conf.area.ToString();
        CCountInput.text = "1";

        CLevelDrop.options.Clear();
        CLevelDrop.onValueChanged.RemoveAllListeners();
        // The selected index is ignored; the cost comes from the level whose name matches the
        // caption, so with duplicate names the first one wins.
        CLevelDrop.onValueChanged.AddListener(delegate (int value) {
            foreach (HardwareLevel item in conf.HardwareLevels.Values) {
                if (CLevelDrop.captionText.text == item.name) {
                    CCostText.text = item.build_cost.ValueToCStr();
                    return;
                }
            }
        });
        foreach (HardwareLevel item in conf.HardwareLevels.Values) {
            Dropdown.OptionData data = new Dropdown.OptionData();
            data.text = item.name;
            CLevelDrop.options.Add(data);

            if (!first) {
                first = true;
                // The caption and cost are written directly, so the first level shows without
                // relying on the change event.
                CLevelDrop.value = 0;
                CLevelDrop.captionText.text = data.text;
                CCostText.text = item.build_cost.ValueToCStr();
            }
        }

        CCancelButton.onClick.RemoveAllListeners();
        CCancelButton.onClick.AddListener(OnCCancelClick);

        CConfirmButton.onClick.RemoveAllListeners();
        CConfirmButton.onClick.AddListener(delegate () {
            OnBuildConfirm(conf);
        });

        CPromptText.gameObject.SetActive(false);
        CreatePanel.SetActive(true);
    }

    /// <summary>
    /// The expand dropdown lists the SchoolAreas keys as text, and both the change handler and
    /// OnExpandConfirm parse the caption back to a key.
    /// </summary>
    private void ShowExpandData() {
        bool first = false;

        ELevelDrop.options.Clear();
        ELevelDrop.onValueChanged.RemoveAllListeners();
        ELevelDrop.onValueChanged.AddListener(delegate (int value) {
            int level = int.Parse(ELevelDrop.captionText.text);

            foreach (var item in ConfManager.Instance.SchoolAreas) {
                if (level == item.Key) {
                    ECostText.text = item.Value.ValueToCStr();
                    break;
                }
            }
        });

        foreach (var item in ConfManager.Instance.SchoolAreas) {
            Dropdown.OptionData data = new Dropdown.OptionData();
            data.text = item.Key.ToString();
            ELevelDrop.options.Add(data);

            if (!first) {
                first = true;
                ELevelDrop.value = 0;
                ELevelDrop.captionText.text = data.text;
                ECostText.text = item.Value.ValueToCStr();
            }
        }

        ECancelButton.onClick.RemoveAllListeners();
        ECancelButton.onClick.AddListener(OnECancelClick);

        EConfirmButton.onClick.RemoveAllListeners();
        EConfirmButton.onClick.AddListener(OnExpandConfirm);

        EPromptText.gameObject.SetActive(false);
        ExpendPanel.SetActive(true);
    }

    private void OnECancelClick() {
        ExpendPanel.SetActive(false);
    }

    private void OnCCancelClick() {
        CreatePanel.SetActive(false);
    }

    /// <summary>
    /// Checks run in order: level, count, area, then money. Money is taken only after the others
    /// pass, so a failed check changes nothing.
    /// </summary>
    private void OnBuildConfirm(HardwareKind conf) {
        HardwareLevel level_conf = null;
        foreach (HardwareLevel item in conf.HardwareLevels.Values) {
            if (CLevelDrop.captionText.text == item.name) {
                level_conf = item;
                break;
            }
        }

        if (level_conf == null) {
            ShowCPrompt("数据错误！");
            return;
        }

        int build_count;
        // A non-number, zero or negative count is reset to 1 and the build is refused.
        if (!int.TryParse(CCountInput.text, out build_count) || build_count <= 0) {
            CCountInput.text = "1";
            ShowCPrompt("建造数量错误！");
            return;
        }

        int rest_area = int.Parse(RestAreaText.text);
        // The product is computed as a long; with area 50 and count 3, 150 exceeds a remaining
        // area of 120, so the build is refused.
        if (rest_area < (long)conf.area * build_count) {
            ShowCPrompt("学校面积不够！");
            return;
        }

        SchoolInfo school_info = StageManager.Instance.SchoolInfo;
        // The total cost is charged at once; a false result stops before any unit is built.
        if (!school_info.DecreaseMoney((long)level_conf.build_cost * build_count)) {
            ShowCPrompt("建造费用不足！");
            return;
        }

        // BuildHardware adds one unit per call, so it is called once for each unit requested.
        for (int i = 0; i < build_count; i++) {
            school_info.HardwareInfo.BuildHardware(conf.kind, level_conf.level);
        }

        CreatePanel.SetActive(false);
        // The list and the remaining area are refreshed so the new counts and used area show.
        ListControl.LoadData(delegate (ref int index, ref float height) {
            ShowData(ref index, ref height);
        });
        RestAreaText.text = (school_info.Area - school_info.HardwareInfo.GetUseArea()).ToString();
    }

    private void OnExpandConfirm() {
        // -1 marks that no SchoolAreas key matched the caption.
        int cost = -1;
        int level = int.Parse(ELevelDrop.captionText.text);

        foreach(var item in ConfManager.Instance.SchoolAreas) {
            if(level == item.Key) {
                cost = item.Value;
                break;
            }
        }

        if(cost < 0) {
            ShowEPrompt("数据错误！");
            return;
        }

        SchoolInfo school_info = StageManager.Instance.SchoolInfo;
        if (!school_info.DecreaseMoney(cost)) {
            ShowEPrompt("扩建费用不足！");
            return;
        }

        // The selected key is passed to IncreaseArea as it stands.
        school_info.IncreaseArea(level);
        ExpendPanel.SetActive(false);
        RestAreaText.text = (school_info.Area - school_info.HardwareInfo.GetUseArea()).ToString();
    }

    /// <summary>
    /// Prompts stay visible until the panel is opened again, when ShowExpandData or ShowBuildData
    /// hides them.
    /// </summary>
    private void ShowEPrompt(string msg) {
        EPromptText.text = msg;
        EPromptText.gameObject.SetActive(true);
    }

    private void ShowCPrompt(string msg) {
        CPromptText.text = msg;
        CPromptText.gameObject.SetActive(true);
    }
}
