/*
 * Shows a facility detail window with a left list of kinds from configuration and a right list of
 * the selected kind's items, grouped by state. Each row offers upgrade, renew or demolish through
 * the shared PromptControl, and there are also bulk renew of every ageing item and a separate
 * batch upgrade panel driven by two dropdowns. Show must run first: it stores the close callback,
 * refreshes the ageing count and loads the left list, which selects the first kind and in turn
 * fills the right list. Each confirm handler checks or changes money on
 * StageManager.Instance.SchoolInfo before changing HardwareInfo, then redraws only the rows
 * affected.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using HeadMaster.Base;
using HeadMaster.Conf;
using HeadMaster.Data;

//器械详情组件
public class HdetailControl : MonoBehaviour
{
    /// <summary>
    /// Tint given to the clicked row in the left list; every other active row is reset to white in
    /// OnKindClick.
    /// </summary>
    public Color ChoseColor;

    public Text AgingText;
    public Button RenewButton;

    public ListControl LeftList;
    public ListControl RightList;

    public PromptControl PromptControl;
    public HstateControl HstateControl;
    public BudgetControl BudgetControl;
    /// <summary>
    /// Callback passed to Show and run by OnCloseClick after hiding; it stays null until Show gives
    /// one, and then nothing is called.
    /// </summary>
    private UnityAction _close_event;
    //批量升级界面
    public GameObject UpgradePanel;
    /// <summary>
    /// Batch upgrade widgets. Kinds and levels are matched back to configuration by comparing
    /// caption text with configured names, so when two entries share a name the first one found in
    /// enumeration order wins.
    /// </summary>
    public Dropdown KindDrop;
    public Dropdown LevelDrop;
    /// <summary>
    /// Holds the requested upgrade count, prefilled with the number of Normal items at the chosen
    /// level; CountText shows that same maximum.
    /// </summary>
    public InputField CountInput;
    public Text CountText;
    public Text CostText;
    public Text PromptText;
    public Button ConfirmButton;
    public Button CancelButton;
    private void Awake()
    {
        _close_event = null;
        // The batch panel starts hidden and is opened only through OnBatchUpgradeClick.
        UpgradePanel.SetActive(false);
    }
    //显示数据
    public void Show(UnityAction close_event)
    {
        gameObject.SetActive(true);
        _close_event = close_event;
        // The ageing count is refreshed before the lists load, so RenewButton matches the current
        // data when the window appears.
        ShowUpData();
        // ShowLeftData ends by clicking the first kind row, which also loads the right list.
        LeftList.LoadData(ShowLeftData);
    }

    //隐藏数据
    public void Hide()
    {
        gameObject.SetActive(false);
    }

    //关闭按钮被点击
    public void OnCloseClick()
    {
        Hide();
        if (null != _close_event)
            _close_event();
    }

    //处理批量翻新被点击
    public void OnAllRenewClick()
    {
        // Sum of renew_cost over every Aging item of every kind, looked up through its kind and
        // level configuration; for example two ageing items costing 500 and 300 give 800.
        long money = 0;
        Dictionary<int, Dictionary<int, HardwareData>> hards = StageManager.Instance.SchoolInfo.HardwareInfo.HardwareDict;
        foreach (var hard in hards)
        {
            foreach (var hardware in hard.Value.Values)
            {
                if (hardware.State == HardwareState.Aging)
                {
                    var kind_conf = ConfManager.Instance.HardwareKinds[hard.Key];
                    var level_conf = kind_conf.HardwareLevels[hardware.Level];
                    money += level_conf.renew_cost;
                }
            }
        }
        // The "HardwareAllRenew" text formats the total, and the three buttons cancel, open the
        // budget view and confirm.
        PromptInfo info = ConfManager.Instance.PromptInfos["HardwareAllRenew"];
        PromptControl.SetTitle(info.title);
        PromptControl.SetContent(string.Format(info.content, CommonTool.ValueToCStr(money)));
        PromptControl.SetButton(PromptButton.Left, info.left, OnCancelHandle);
        PromptControl.SetButton(PromptButton.Middle, info.middle, OnBudgetClick);
        // The total is fixed when the prompt opens and is handed unchanged to OnAllRenewConfirm,
        // which charges it.
        PromptControl.SetButton(PromptButton.Right, info.right, delegate () { OnAllRenewConfirm(money); });
        PromptControl.Show();
    }

    public void OnBatchUpgradeClick()
    {
        ShowUpgradeData();
    }

    //显示上部数据
    private void ShowUpData()
    {
        // RenewButton is enabled only when at least one item is ageing; a count of zero disables
        // it.
        int count = StageManager.Instance.SchoolInfo.HardwareInfo.GetAgingCount();
        AgingText.text = count.ToString();
        if (count > 0)
            RenewButton.enabled = true;
        else
            RenewButton.enabled = false;
    }

    //显示左侧列表数据
    private void ShowLeftData(ref int index, ref float height)
    {
        // Keeps the button of the first row built. Invoking it after the loop selects that kind
        // and loads the right list; with no configured kinds nothing is selected and the right
        // list is left as it was.
        Button default_button = null;
        foreach (var kind in ConfManager.Instance.HardwareKinds.Values) 
        {
            if (null == default_button)
                default_button = ShowLeftItem(index, kind, ref height);
            else
                ShowLeftItem(index, kind, ref height);
            ++index;
        }
        if (null != default_button)
            default_button.onClick.Invoke();
    }

    //显示右侧列表数据
    private void ShowRightData(int kind, ref int index, ref float height)
    {
        Dictionary<int, Dictionary<int, HardwareData>> hards = StageManager.Instance.SchoolInfo.HardwareInfo.HardwareDict;
        // A kind with no entry in HardwareDict adds no rows and leaves index and height unchanged.
        if(!hards.ContainsKey(kind))
            return;

        // Four buckets set the display order: ageing first, then Normal items that can upgrade,
        // then other Normal items, then every remaining state (building, upgrading, renewing).
        // Inside a bucket the order follows dictionary enumeration.
        List<HardwareData> ags = new List<HardwareData>();
        List<HardwareData> ups = new List<HardwareData>();
        List<HardwareData> normals = new List<HardwareData>();
        List<HardwareData> changes = new List<HardwareData>();
        foreach(var data in hards[kind].Values)
        {
            if (data.State == HardwareState.Aging)
            {
                ags.Add(data);
            }
            else if (data.State == HardwareState.Normal)
            {
                if (data.CanUpgrade())
                    ups.Add(data);
                else
                    normals.Add(data);
            }
            else
                changes.Add(data);
        }

        foreach(var data in ags)
        {
            ShowRightItem(index, data, ref height);
            ++index;
        }

        foreach (var data in ups)
        {
            ShowRightItem(index, data, ref height);
            ++index;
        }

        foreach (var data in normals)
        {
            ShowRightItem(index, data, ref height);
            ++index;
        }

        foreach (var data in changes)
        {
            ShowRightItem(index, data, ref height);
            ++index;
        }
    }

    //显示左侧列表项
    private Button ShowLeftItem(int index, HardwareKind conf, ref float height)
    {
        // Gets the row for this index from LeftList under the given prefab path; child 0 holds the
        // kind name text.
        Transform tr = LeftList.GetChild(index, "Prefab/HdetailItem1");
        Button bt = tr.GetComponent<Button>();
        Transform child = tr.GetChild(0);
        Text title = child.GetComponent<Text>();
        title.text = conf.name;

        // Listeners are cleared before adding so that a row obtained again on a later load fires
        // only the current kind's handler, not one from earlier loads as well.
        bt.onClick.RemoveAllListeners();
        bt.onClick.AddListener(delegate (){ OnKindClick(conf.kind, tr); } );
        tr.gameObject.SetActive(true);
        // Adds the row's height to the running total passed by ref; the list loader receives the
        // sum for all rows.
        height += tr.GetComponent<RectTransform>().sizeDelta.y;
        return bt;
    }

    //显示数据项
    private void ShowRightItem(int index, HardwareData data, ref float height)
    {
        // Child order in the row prefab: 0 name text, 1 state text, 2 demolish button, 3 upgrade
        // or renew button.
        Transform tr = RightList.GetChild(index, "Prefab/HdetailItem2");
        HardwareKind kind_conf = ConfManager.Instance.HardwareKinds[data.Kind];
        Text tip = tr.GetChild(0).GetComponent<Text>();
        Text stateText = tr.GetChild(1).GetComponent<Text>();
        Button btDestroy = tr.GetChild(2).GetComponent<Button>();
        Button btUpgrade = tr.GetChild(3).GetComponent<Button>();
        // The label puts the level name in front of the kind name.
        tip.text = kind_conf.HardwareLevels[data.Level].name + kind_conf.name;
        // btDestroy always acts as the demolish button. btUpgrade reads "升级" for normal facilities
        // that can upgrade and "翻新" for ageing ones.
        switch(data.State)
        {
            case HardwareState.Normal:
                stateText.gameObject.SetActive(false);
                btDestroy.gameObject.SetActive(true);
                btUpgrade.gameObject.SetActive(true);
                if (data.CanUpgrade())
                {
                    // An upgradable row gets an enabled button labelled "升级" that opens the
                    // upgrade prompt for this item.
                    btUpgrade.enabled = true;
                    btUpgrade.transform.GetChild(0).gameObject.SetActive(true);
                    btUpgrade.transform.GetChild(0).GetComponent<Text>().text = "升级";
                    btUpgrade.onClick.RemoveAllListeners();
                    btUpgrade.onClick.AddListener(delegate () {
                        // index is captured so the confirm handler can redraw this same row.
                        OnUpgradeClick(index, data.Kind, data.Ident);
                    });
                }
                else
                {
                    // When the item cannot upgrade, the button stays visible but its component is
                    // disabled and its label is hidden.
                    btUpgrade.enabled = false;
                    btUpgrade.transform.GetChild(0).gameObject.SetActive(false);
                }
                btDestroy.enabled = true;
                btDestroy.transform.GetChild(0).gameObject.SetActive(true);
                btDestroy.onClick.RemoveAllListeners();
                btDestroy.onClick.AddListener(delegate ()
                {
                    // The row transform is captured so a confirmed demolish can hide exactly this
                    // row.
                    OnDestroyClick(tr, data.Kind, data.Ident);
                });
                break;
            case HardwareState.Aging:
                stateText.gameObject.SetActive(false);
                btDestroy.gameObject.SetActive(true);
                btUpgrade.gameObject.SetActive(true);
                // An ageing item always shows an enabled renew button, wired to OnRenewClick.
                btUpgrade.enabled = true;
                btUpgrade.transform.GetChild(0).gameObject.SetActive(true);
                btUpgrade.transform.GetChild(0).GetComponent<Text>().text = "翻新";
                btUpgrade.onClick.RemoveAllListeners();
                btUpgrade.onClick.AddListener(delegate () {
                    OnRenewClick(index, data.Kind, data.Ident);
                });
                btDestroy.enabled = true;
                btDestroy.transform.GetChild(0).gameObject.SetActive(true);
                btDestroy.onClick.RemoveAllListeners();
                btDestroy.onClick.AddListener(delegate ()
                {
                    OnDestroyClick(tr, data.Kind, data.Ident);
                });
                break;
            // Building, upgrading and renewing show the remaining days from data.Days and hide
            // both buttons, so such items cannot be acted on.
            case HardwareState.Build:
                stateText.gameObject.SetActive(true);
                stateText.text = string.Format("建造中，剩余{0}天", data.Days);
                btDestroy.gameObject.SetActive(false);
                btUpgrade.gameObject.SetActive(false);
                break;
            case HardwareState.Upgrade:
                stateText.gameObject.SetActive(true);
                stateText.text = string.Format("升级中，剩余{0}天", data.Days);
                btDestroy.gameObject.SetActive(false);
                btUpgrade.gameObject.SetActive(false);
                break;
            case HardwareState.Renew:
                stateText.gameObject.SetActive(true);
                stateText.text = string.Format("翻新中，剩余{0}天", data.Days);
                btDestroy.gameObject.SetActive(false);
                btUpgrade.gameObject.SetActive(false);
                break;
        }

        // A state not listed in the switch leaves the child widgets as they were before.
        tr.gameObject.SetActive(true);
        height += tr.GetComponent<RectTransform>().sizeDelta.y;
    }

    //处理种类被点击
    private void OnKindClick(int kind, Transform form)
    {
        Transform child;
        // Walks every child of LeftList, skips inactive ones, colours the clicked row and resets
        // the rest to white.
        for(int i = 0; i < LeftList.transform.childCount; ++i)
        {
            child = LeftList.transform.GetChild(i);
            if(!child.gameObject.activeSelf)
                continue;
            if (child == form)
                child.GetComponent<Image>().color = ChoseColor;
            else
                child.GetComponent<Image>().color = Color.white;
        }
        // Reloads the right list for the chosen kind; the kind is captured in the loader delegate.
        RightList.LoadData(delegate (ref int index, ref float height) { ShowRightData(kind, ref index, ref height); });
    }

    //处理升级被点击
    private void OnUpgradeClick(int index, int kind, int ident)
    {
        // The item is fetched again by kind and ident; if it is gone no prompt opens.
        HardwareData info = StageManager.Instance.SchoolInfo.HardwareInfo.GetHardware(kind, ident);
        if (null == info)
            return;

        HardwareKind kind_conf = ConfManager.Instance.HardwareKinds[kind];
        HardwareLevel level_conf = kind_conf.HardwareLevels[info.Level];
        // Reads the next level's configuration at Level + 1. The prompt shows the current level
        // name, the kind name, the current level's upgrade_cost and the next level's keep_cost.
        HardwareLevel next_conf = kind_conf.HardwareLevels[info.Level + 1];
        PromptInfo prompt = ConfManager.Instance.PromptInfos["HardwareUp"];
        PromptControl.SetTitle(prompt.title);
        PromptControl.SetContent(string.Format(prompt.content
            , level_conf.name
            , kind_conf.name
            , CommonTool.ValueToCStr(level_conf.upgrade_cost)
            , next_conf.keep_cost));
        PromptControl.SetButton(PromptButton.Left, prompt.left, OnCancelHandle);
        PromptControl.SetButton(PromptButton.Middle, prompt.middle, OnBudgetClick);
        // The confirm closure carries the current level's configuration, whose upgrade_cost is
        // charged.
        PromptControl.SetButton(PromptButton.Right, prompt.right, delegate () { OnUpgradeConfirm(index, info, level_conf); });
        PromptControl.Show();
    }

    //处理翻新被点击
    private void OnRenewClick(int index, int kind, int ident)
    {
        HardwareData info = StageManager.Instance.SchoolInfo.HardwareInfo.GetHardware(kind, ident);
        if (null == info)
            return;

        HardwareKind kind_conf = ConfManager.Instance.HardwareKinds[kind];
        HardwareLevel level_conf = kind_conf.HardwareLevels[info.Level];
        PromptInfo prompt = ConfManager.Instance.PromptInfos["HardwareRenew"];
        PromptControl.SetTitle(prompt.title);
        // The renew prompt shows the current level's renew_cost and keep_year.
        PromptControl.SetContent(string.Format(prompt.content
            , level_conf.name
            , kind_conf.name
            , CommonTool.ValueToCStr(level_conf.renew_cost)
            , level_conf.keep_year));
        PromptControl.SetButton(PromptButton.Left, prompt.left, OnCancelHandle);
        PromptControl.SetButton(PromptButton.Middle, prompt.middle, OnBudgetClick);
        PromptControl.SetButton(PromptButton.Right, prompt.right, delegate () { OnRenewConfirm(index, info, level_conf); });
        PromptControl.Show();
    }

    //处理拆除按钮被点击
    private void OnDestroyClick(Transform form, int kind, int ident)
    {
        HardwareData info = StageManager.Instance.SchoolInfo.HardwareInfo.GetHardware(kind, ident);
        if (null == info)
            return;

        HardwareKind kind_conf = ConfManager.Instance.HardwareKinds[kind];
        HardwareLevel level_conf = kind_conf.HardwareLevels[info.Level];
        // Demolish is offered when the kind has must == 0, or when GetHardwareCount(kind, false)
        // is above 1. For example must = 1 with one counted item falls to the "HardwareLess"
        // prompt.
        if (kind_conf.must == 0 || StageManager.Instance.SchoolInfo.HardwareInfo.GetHardwareCount(kind, false) > 1)
        {
            PromptInfo prompt = ConfManager.Instance.PromptInfos["HardwareDestroy"];
            PromptControl.SetTitle(prompt.title);
            // The content shows destroy_add, the amount credited on confirm, and the middle button
            // opens the state view instead of the budget.
            PromptControl.SetContent(string.Format(prompt.content, level_conf.name, kind_conf.name, CommonTool.ValueToCStr(level_conf.destroy_add)));
            PromptControl.SetButton(PromptButton.Left, prompt.left, OnCancelHandle);
            PromptControl.SetButton(PromptButton.Middle, prompt.middle, OnStateClick);
            PromptControl.SetButton(PromptButton.Right, prompt.right, delegate () { OnDestroyConfirm(form, info, level_conf); });
            PromptControl.Show();
        }
        else
        {
            PromptInfo prompt = ConfManager.Instance.PromptInfos["HardwareLess"];
            PromptControl.SetTitle(prompt.title);
            PromptControl.SetContent(string.Format(prompt.content, kind_conf.name));
            // Only the middle button is assigned here, and it just closes the prompt.
            PromptControl.SetButton(PromptButton.Middle, prompt.middle, OnCancelHandle);
            PromptControl.Show();
        }
    }

    //处理花费被点击
    public void OnBudgetClick()
    {
        // Passes null, so no close callback is attached to the budget view.
        BudgetControl.Show(null);
    }

    //处理建筑状态被点击
    private void OnStateClick()
    {
        HstateControl.Show(null);
    }

    //处理取消信息
    private void OnCancelHandle()
    {
        PromptControl.Hide();
    }

    //处理升级确认
    private void OnUpgradeConfirm(int index, HardwareData info, HardwareLevel conf)
    {
        // When DecreaseMoney returns false, the "MoneyLess" key is shown through SetPrompt and the
        // method returns before the prompt is hidden or the item changed.
        if (!StageManager.Instance.SchoolInfo.DecreaseMoney(conf.upgrade_cost))
        {
            PromptControl.SetPrompt(ConfManager.Instance.PromptKeys["MoneyLess"]);
            return;
        }

        // Throwaway height: redrawing one row does not change the list's stored total.
        float height = 0;
        PromptControl.Hide();
        StageManager.Instance.SchoolInfo.HardwareInfo.UpgradeHardware(info.Kind, info.Ident);
        // Redraws only this row at its old index; the row moves to its bucket position only when
        // the kind is reloaded.
        ShowRightItem(index, info, ref height);
    }

    //处理翻新确认
    private void OnRenewConfirm(int index, HardwareData info, HardwareLevel conf)
    {
        if (!StageManager.Instance.SchoolInfo.DecreaseMoney(conf.renew_cost))
        {
            PromptControl.SetPrompt(ConfManager.Instance.PromptKeys["MoneyLess"]);
            return;
        }

        float height = 0;
        PromptControl.Hide();
        StageManager.Instance.SchoolInfo.HardwareInfo.RenewHardware(info.Kind, info.Ident);
        // The ageing count changes after a renew, so the top area is refreshed before the row.
        ShowUpData();
        ShowRightItem(index, info, ref height);
    }

    //处理拆除确认
    private void OnDestroyConfirm(Transform form, HardwareData data, HardwareLevel conf)
    {
        PromptControl.Hide();
        // Credits destroy_add before removing the item; no balance check is needed for a credit.
        StageManager.Instance.SchoolInfo.IncreaseMoney(conf.destroy_add);
        StageManager.Instance.SchoolInfo.HardwareInfo.DestroyHardware(data.Kind, data.Ident);
        ShowUpData();
        // The row is hidden rather than the list reloaded, so the other rows keep their indexes
        // and captured handlers.
        form.gameObject.SetActive(false);
    }

    //处理批量翻新
    private void OnAllRenewConfirm(long money)
    {
        // Charges the total fixed when the prompt opened; on failure nothing is renewed.
        if (!StageManager.Instance.SchoolInfo.DecreaseMoney(money))
        {
            PromptControl.SetPrompt(ConfManager.Instance.PromptKeys["MoneyLess"]);
            return;
        }

        PromptControl.Hide();
        HardwareInfo info = StageManager.Instance.SchoolInfo.HardwareInfo;
        // Renews each item that is Aging at confirm time, walking every kind.
        foreach (var hards in info.HardwareDict)
        {
            foreach (var hardware in hards.Value.Values)
            {
                if (hardware.State == HardwareState.Aging)
                {
                    info.RenewHardware(hardware.Kind, hardware.Ident);
                }
            }
        }
        ShowUpData();
        // Reloading the left list selects the first kind again and rebuilds the right list from
        // the new states.
        LeftList.LoadData(delegate (ref int index, ref float height) { ShowLeftData(ref index, ref height); });
    }

    //显示批量升级界面
    private void ShowUpgradeData()
    {
        // Order matters here: both dropdown listeners are attached before the kind options are
        // added at the end, because selecting the first kind runs the kind handler, which in turn
        // runs the level handler.
        Dropdown.OptionData data;
        bool first = false;
        KindDrop.options.Clear();
        KindDrop.onValueChanged.RemoveAllListeners();
        HardwareInfo info = StageManager.Instance.SchoolInfo.HardwareInfo;
        // Kind handler: rebuilds LevelDrop for the kind whose name matches the kind caption.
        KindDrop.onValueChanged.AddListener(delegate(int value) {
            bool first_level = false;
            LevelDrop.options.Clear();
            foreach (var kind in ConfManager.Instance.HardwareKinds.Values)
            {
                if (KindDrop.captionText.text == kind.name)
                {
                    foreach (var level in kind.HardwareLevels.Values)
                    {
                        // A level is offered only if it has a next level (next_level > 0) and at
                        // least one Normal item of that kind sits at it.
                        if (0 < level.next_level && info.GetHardwareCount(kind.kind, level.level, HardwareState.Normal) > 0)
                        {
                            data = new Dropdown.OptionData();
                            data.text = level.name;
                            LevelDrop.options.Add(data);
                            if (!first_level)
                            {
                                first_level = true;
                                // The first offered level is selected, its caption set by hand and
                                // the level handler invoked, so count and cost are filled at once.
                                LevelDrop.value = 0;
                                LevelDrop.captionText.text = data.text;
                                LevelDrop.onValueChanged.Invoke(0);
                            }
                        }
                    }
                    break;
                }
            }
            // With no eligible level, count, input and cost are reset to "0".
            if (!first_level)
            {
                CountText.text = "0";
                CountInput.text = "0";
                CostText.text = "0";
            }
        });
        LevelDrop.options.Clear();
        LevelDrop.onValueChanged.RemoveAllListeners();
        LevelDrop.onValueChanged.AddListener(delegate (int value) {
            foreach (var kind in ConfManager.Instance.HardwareKinds.Values)
            {
                if (KindDrop.captionText.text == kind.name)
                {
                    foreach (var level in kind.HardwareLevels.Values)
                    {
                        if (LevelDrop.captionText.text == level.name)
                        {
                            // Count of Normal items at this kind and level; CostText shows the
                            // upgrade cost of one item, not multiplied by the count.
                            int count = info.GetHardwareCount(kind.kind, level.level, HardwareState.Normal);
                            CountText.text = count.ToString();
                            CountInput.text = count.ToString();
                            CostText.text = CommonTool.ValueToCStr(level.upgrade_cost);
                            break;
                        }
                    }
                    break;
                }
            }
        });
        foreach (var kind in ConfManager.Instance.HardwareKinds.Values)
        {
            data = new Dropdown.OptionData();
            data.text = kind.name;
            KindDrop.options.Add(data);
            // Only the first kind is selected: caption set and handler invoked directly, so the
            // level dropdown fills as the panel opens.
            if (!first)
            {
                first = true;
                KindDrop.value = 0;
                KindDrop.captionText.text = kind.name;
                KindDrop.onValueChanged.Invoke(0);
            }
        }
        CancelButton.onClick.RemoveAllListeners();
        CancelButton.onClick.AddListener(delegate () { OnCancelClick(); });
        ConfirmButton.onClick.RemoveAllListeners();
        ConfirmButton.onClick.AddListener(delegate () { OnBatchUpgradeConfirm(); });
        // Any earlier error message is hidden when the panel opens; ShowPrompt reveals it again.
        PromptText.gameObject.SetActive(false);
        UpgradePanel.SetActive(true);
    }

    //处理取消
    private void OnCancelClick()
    {
        UpgradePanel.SetActive(false);
    }

    //处理批量升级
    private void OnBatchUpgradeConfirm()
    {
        HardwareLevel conf = null;
        // Finds the level configuration by matching both captions against configured names; if
        // either fails to match, conf stays null.
        foreach (var kind in ConfManager.Instance.HardwareKinds.Values)
        {
            if (KindDrop.captionText.text == kind.name)
            {
                foreach (var level in kind.HardwareLevels.Values)
                {
                    if (LevelDrop.captionText.text == level.name)
                    {
                        conf = level;
                        break;
                    }
                }
                break;
            }
        }
        if(null == conf)
        {
            ShowPrompt("数据错误！");
            return;
        }

        // The count is read again at confirm time, so it reflects changes made since the panel
        // opened.
        int normal_count = StageManager.Instance.SchoolInfo.HardwareInfo.GetHardwareCount(conf.kind, conf.level, HardwareState.Normal);
        if(normal_count <= 0)
        {
            ShowPrompt("没有可以升级的建筑！");
            return;
        }
        int count;
        // The count must parse and lie in 1..normal_count. Otherwise the input is reset to the
        // maximum: with normal_count 3, input "5" becomes "3" and an error is shown.
        if(!int.TryParse(CountInput.text, out count) || count <= 0 || count > normal_count)
        {
            CountInput.text = normal_count.ToString();
            ShowPrompt("升级数量错误！");
            return;
        }

        SchoolInfo school_info = StageManager.Instance.SchoolInfo;
        long cost = conf.upgrade_cost;
        // cost is long, so the product is taken in long; for example 2000 × 3 charges 6000. If the
        // charge fails, nothing is upgraded.
        if (!school_info.DecreaseMoney(cost * count))
        {
            ShowPrompt("升级费用不足！");
            return;
        }

        StageManager.Instance.SchoolInfo.HardwareInfo.UpgradeHardwares(conf.kind, conf.level, count);
        UpgradePanel.SetActive(false);
        // After upgrading, the panel closes and the left list reloads, which selects the first
        // kind again.
        LeftList.LoadData(delegate (ref int index, ref float height) { ShowLeftData(ref index, ref height); });
    }

    /// <summary>
    /// Writes messages into the batch panel's own PromptText, separate from PromptControl.
    /// </summary>
    private void ShowPrompt(string msg)
    {
        PromptText.text = msg;
        PromptText.gameObject.SetActive(true);
    }
}
