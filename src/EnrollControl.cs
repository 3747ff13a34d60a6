/*
 * Lets the player plan an enrollment: pick a charge and a spend from dropdowns filled for the
 * current school level, review the expected intake, the free building places and the allowed plan
 * range, then confirm. Show fills both dropdowns and calls OnValueChanged once, which recomputes
 * the figures from the dropdown captions. OnConfirmClick reads those same captions and texts back,
 * checks the plan, deducts the spend and starts enrollment. The state and help buttons open other
 * panels with no close callback; the help panel receives the selected charge.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using HeadMaster.Conf;
using HeadMaster.Data;

public class EnrollControl : MonoBehaviour
{
    public Text         PromptText;
    public Text         ExpectText;
    public Text         ActualText;
    public Text         ActualPrompt;
    public Text         PlanPrompt;
    public InputField   PlanInput;
    public Dropdown     ChargeDrop;
    public Dropdown     CostDrop;

    public HstateControl HstateControl;
    public EhelpControl EhelpControl;

    private UnityAction _close_event;

    private void Awake()
    {
        _close_event    = null;
        PromptText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Takes options only from the first config list that has any entry for the current school
    /// level, keeping that list's order, and stops scanning there. The first match becomes the
    /// selected caption. With no match the options stay empty and the caption is not set here.
    /// </summary>
    private void InitChargeDrop()
    {
        bool flag               = false;
        ChargeDrop.options.Clear();

        Dropdown.OptionData data;
        int school_level        = StageManager.Instance.SchoolInfo.Level;
        foreach(List<EnrollCharge> charges in ConfManager.Instance.EnrollCharges.Values)
        {
            foreach(EnrollCharge charge in charges)
            {
                if (charge.school_level == school_level)
                {
                    data = new Dropdown.OptionData();
                    data.text = charge.charge.ToString();
                    ChargeDrop.options.Add(data);
                    if (!flag)
                    {
                        flag = true;
                        ChargeDrop.value = 0;
                        ChargeDrop.captionText.text = data.text;
                    }
                }
            }
            if (flag)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Follows the same selection rule as InitChargeDrop, applied to the spend config.
    /// </summary>
    private void InitCostDrop()
    {
        bool flag               = false;
        CostDrop.options.Clear();

        Dropdown.OptionData data;
        int school_level        = StageManager.Instance.SchoolInfo.Level;
        foreach (List<EnrollSpend> costs in ConfManager.Instance.EnrollSpends.Values)
        {
            foreach (EnrollSpend cost in costs)
            {
                if (cost.school_level == school_level)
                {
                    data = new Dropdown.OptionData();
                    data.text = cost.spend.ToString();
                    CostDrop.options.Add(data);

                    if (!flag)
                    {
                        flag = true;
                        CostDrop.value = 0;
                        CostDrop.captionText.text = data.text;
                    }
                }
            }

            if (flag)
            {
                break;
            }
        }
    }

    public void Show(UnityAction close_event)
    {
        gameObject.SetActive(true);
        _close_event    = close_event;

        InitChargeDrop();
        InitCostDrop();
        OnValueChanged(0);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void OnValueChanged(int value)
    {
        // An empty caption means no option was set for this level, and int.Parse would throw on
        // it, so the figures are left unchanged.
        if (string.Empty == CostDrop.captionText.text)
        {
            return;
        }
        if (string.Empty == ChargeDrop.captionText.text)
        {
            return;
        }

        int spend_fee       = int.Parse(CostDrop.captionText.text);
        int charge_fee      = int.Parse(ChargeDrop.captionText.text);
        SchoolInfo info     = StageManager.Instance.SchoolInfo;
        int expect          = ConfManager.Instance.CalcEnrollCount(info.Level, charge_fee, spend_fee, info.Repute);
        // These are the places left in the buildings; the value is negative when students already
        // exceed capacity.
        int actual          = info.HardwareInfo.StudentCapacity() - info.StudentInfo.TotalCount1;
        int actual_min      = ConfManager.Instance.SchoolParams["EnrollMin"];
        int free_places     = actual;
        if (free_places < 0)
        {
            free_places     = 0;
        }
        // Actual is capped by the expected intake, then raised to EnrollMin, so the minimum wins
        // when the two bounds conflict. Capacity 200 with 150 students gives 50; an expectation of
        // 30 cuts it to 30; a minimum of 40 raises it to 40.
        if (actual > expect)
        {
            actual          = expect;
        }
        if (actual < actual_min)
        {
            actual          = actual_min;
        }

        ExpectText.text     = expect.ToString();
        ActualText.text     = actual.ToString();
        ActualPrompt.text   = "建筑还能容纳" + free_places;
        PlanPrompt.text     = "最小" + actual_min + "最大" + actual;
        // The plan input defaults to the largest allowed value.
        PlanInput.text      = actual.ToString();
    }

    public void OnStateClick()
    {
        HstateControl.Show(null);
    }

    public void OnHelpClick()
    {
        EhelpControl.Show(int.Parse(ChargeDrop.captionText.text), null);
    }

    public void OnConfirmClick()
    {
        int spend_fee   = int.Parse(CostDrop.captionText.text);
        int charge_fee  = int.Parse(ChargeDrop.captionText.text);
        // Expect and actual are read back from the texts OnValueChanged wrote, so they match what
        // the player sees.
        int expect      = int.Parse(ExpectText.text);
        int actual      = int.Parse(ActualText.text);

        if (string.Empty == PlanInput.text)
        {
            PromptText.text = "请先输入计划招收人数！";
            PromptText.gameObject.SetActive(true);
            return;
        }

        int plan_input;
        int actual_min      = ConfManager.Instance.SchoolParams["EnrollMin"];
        // The plan must be a number within [EnrollMin, actual], the same bounds shown in PlanPrompt.
        if (!int.TryParse(PlanInput.text, out plan_input) || plan_input < actual_min || plan_input > actual)
        {
            PromptText.text = "计划招收人数不能超出限制哦！";
            PromptText.gameObject.SetActive(true);
            return;
        }
        // The spend is charged before enrollment starts; if that fails, the panel stays open and
        // shows the MoneyLess message.
        if (!StageManager.Instance.SchoolInfo.DecreaseMoney(spend_fee))
        {
            PromptText.text = ConfManager.Instance.PromptKeys["MoneyLess"];
            PromptText.gameObject.SetActive(true);
            return;
        }

        Hide();
        // The last argument is the plan as a share of the expected intake: a plan of 30 with an
        // expectation of 40 gives 0.75.
        StageManager.Instance.SchoolInfo.EnrollInfo.StartEnroll(spend_fee, charge_fee, plan_input, (float)plan_input / expect);
        if (null != _close_event)
        {
            _close_event.Invoke();
        }
    }
}
