/*
 * Projects the school's month-by-month spending from the current month up to the configured
 * BudgetMonth and shows it as list rows plus a verdict. Show hands OnListLoad to the ListControl,
 * which forwards to ShowData. ShowData reads balance, loan, wages and upkeep once and counts
 * students per grade. Then, for each month, it adds living costs, a loan installment, wages and
 * upkeep to a running total. The first month where that total exceeds the saved money sets a
 * warning prompt; if none does, the prompt shows the money left after the last month.
 */
using HeadMaster.Base;
using HeadMaster.Conf;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class BudgetControl : MonoBehaviour
{
    public Text PromptText;

    public ListControl ListControl;

    private UnityAction _close_event;

    void Awake()
    {
        _close_event = null;
    }

    public void Show(UnityAction close_event = null)
    {
        gameObject.SetActive(true);
        _close_event = close_event;
        ListControl.LoadData(OnListLoad);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void OnCloseClick()
    {
        Hide();
        if (_close_event != null)
        {
            _close_event();
        }
    }

    void ShowData(ref int index, ref float height)
    {
        SchoolMonth conf;
        // Student count per grade, keyed by grade id. Every grade key in a month's grade_days must
        // be present here, since the Dictionary indexer throws on a missing key.
        Dictionary<int, int> grade_info = new Dictionary<int, int>();

        // Last month of the projection; every month from the current one up to this one must exist
        // in SchoolMonths.
        int end_month = ConfManager.Instance.SchoolParams["BudgetMonth"];

        HeadMaster.Data.SchoolInfo school_info = StageManager.Instance.SchoolInfo;
        foreach (StudentGrade grade in ConfManager.Instance.StudentGrade2s)
        {
            grade_info[grade.grade] = school_info.StudentInfo.GradeCount(grade.grade, true);
        }

        // restloan_cost tracks how much of the remaining loan the projection has already paid, so
        // installments stop once rest_loan is used up.
        int live_cost = 0;
        int restloan_cost = 0;
        // Ensures that only the first overrun month is reported.
        bool is_prompt = false;

        long save_money = school_info.Money;
        int rest_loan = school_info.RestLoan;
        int monthly_loan = school_info.MonthLoan;
        // Wages and upkeep are read once and charged unchanged for every projected month.
        int wage_cost = school_info.TeacherInfo.TotalWage();
        int keep_cost = school_info.HardwareInfo.GetKeepFee();

        string loan_cost = CommonTool.ValueToCStr(monthly_loan);
        string wage_cost2 = CommonTool.ValueToCStr(wage_cost);
        string keep_cost2 = CommonTool.ValueToCStr(keep_cost);

        int live_fee = ConfManager.Instance.SchoolParams["LiveFee"];

        // If the current month is at or before end_month, the projection stays within this year;
        // otherwise it runs to December and continues into next year. Example: current month 10
        // and end_month 6 give rows 10, 11 and 12, then 1 to 6 of year+1, nine rows in all. Equal
        // months give one row.
        if (school_info.TimeManager.CurrentMonth <= end_month)
        {
            long total_cost = 0;
            string loan_cost2;
            int year = school_info.TimeManager.CurrentYear;
            for (int i = school_info.TimeManager.CurrentMonth; i <= end_month; ++i)
            {
                live_cost = 0;
                conf = ConfManager.Instance.SchoolMonths[i];
                foreach (var grade in conf.grade_days)
                {
                    // Living cost is the grade's days in that month × its student count × the fee.
                    // Example: 20 days × 50 students × 3 gives 3000 for that grade.
                    live_cost += grade.Value * grade_info[grade.Key] * live_fee;
                }

                // Charges the full installment while enough remains, then the remainder once, then
                // zero. Example: rest_loan 2500 and monthly_loan 1000 give 1000, 1000, 500, then
                // "0".
                if (rest_loan - restloan_cost >= monthly_loan)
                {
                    total_cost += monthly_loan;
                    restloan_cost += monthly_loan;
                    loan_cost2 = loan_cost;
                }
                else if (rest_loan - restloan_cost > 0)
                {
                    total_cost += rest_loan - restloan_cost;
                    loan_cost2 = CommonTool.ValueToCStr(rest_loan - restloan_cost);
                    restloan_cost = rest_loan;
                }
                else
                {
                    loan_cost2 = "0";
                }

                total_cost += live_cost;
                total_cost += wage_cost;
                total_cost += keep_cost;
                // total_cost is cumulative, so this compares all spending so far, not one month's
                // spending, against the starting balance.
                if (!is_prompt && total_cost > save_money)
                {
                    is_prompt = true;
                    // The first format argument marks the month as belonging to this year; the
                    // next-year loop passes a different marker.
                    PromptText.text = string.Format(ConfManager.Instance.PromptKeys["BudgetBad"], "今", i);
                }

                ShowItem(index, year + "-" + i, wage_cost2, keep_cost2, CommonTool.ValueToCStr(live_cost), loan_cost2, ref height);
                ++index;
            }
            if (!is_prompt)
            {
                // The leftover is the starting money minus the whole projected total.
                PromptText.text = string.Format(ConfManager.Instance.PromptKeys["BudgetGood"], "今", end_month, CommonTool.ValueToCStr(save_money - total_cost));
            }
        }
        else
        {
            long total_cost = 0;
            string loan_cost2;
            int year = school_info.TimeManager.CurrentYear;
            for (int i = school_info.TimeManager.CurrentMonth; i <= 12; ++i)
            {
                live_cost = 0;
                conf = ConfManager.Instance.SchoolMonths[i];
                foreach (var grade in conf.grade_days)
                {
                    live_cost += grade.Value * grade_info[grade.Key] * live_fee;
                }

                if (rest_loan - restloan_cost >= monthly_loan)
                {
                    total_cost += monthly_loan;
                    restloan_cost += monthly_loan;
                    loan_cost2 = loan_cost;
                }
                else if (rest_loan - restloan_cost > 0)
                {
                    total_cost += rest_loan - restloan_cost;
                    loan_cost2 = CommonTool.ValueToCStr(rest_loan - restloan_cost);
                    restloan_cost = rest_loan;
                }
                else
                {
                    loan_cost2 = "0";
                }

                total_cost += live_cost;
                total_cost += wage_cost;
                total_cost += keep_cost;
                if (!is_prompt && total_cost > save_money)
                {
                    is_prompt = true;
                    PromptText.text = string.Format(ConfManager.Instance.PromptKeys["BudgetBad"], "今", i);
                }

                ShowItem(index, year + "-" + i, wage_cost2, keep_cost2, CommonTool.ValueToCStr(live_cost), loan_cost2, ref height);
                ++index;
            }
            // Rows after December are labelled with the following year.
            ++year;
            for (int i = 1; i <= end_month; ++i)
            {
                live_cost = 0;
                conf = ConfManager.Instance.SchoolMonths[i];
                foreach (var grade in conf.grade_days)
                {
                    live_cost += grade.Value * grade_info[grade.Key] * live_fee;
                }

                if (rest_loan - restloan_cost >= monthly_loan)
                {
                    total_cost += monthly_loan;
                    restloan_cost += monthly_loan;
                    loan_cost2 = loan_cost;
                }
                else if (rest_loan - restloan_cost > 0)
                {
                    total_cost += rest_loan - restloan_cost;
                    loan_cost2 = CommonTool.ValueToCStr(rest_loan - restloan_cost);
                    restloan_cost = rest_loan;
                }
                else
                {
                    loan_cost2 = "0";
                }

                total_cost += live_cost;
                total_cost += wage_cost;
                total_cost += keep_cost;
                if (!is_prompt && total_cost > save_money)
                {
                    is_prompt = true;
                    PromptText.text = string.Format(ConfManager.Instance.PromptKeys["BudgetBad"], "明", i);
                }

                ShowItem(index, year + "-" + i, wage_cost2, keep_cost2, CommonTool.ValueToCStr(live_cost), loan_cost2, ref height);
                ++index;
            }

            if (!is_prompt)
            {
                PromptText.text = string.Format(ConfManager.Instance.PromptKeys["BudgetGood"], "明", end_month, CommonTool.ValueToCStr(save_money - total_cost));
            }
        }
    }

    void ShowItem(int index, string time, string wage_cost, string keep_cost, string live_cost, string loan_cost, ref float height)
    {
        Transform item = ListControl.GetChild(index, "Prefab/BudgetItem");
        item.GetChild(0).GetComponent<Text>().text = time;
        item.GetChild(1).GetComponent<Text>().text = wage_cost;
        item.GetChild(2).GetComponent<Text>().text = keep_cost;
        item.GetChild(3).GetComponent<Text>().text = live_cost;
        item.GetChild(4).GetComponent<Text>().text = loan_cost;
        item.gameObject.SetActive(true);
        // Adds the row's sizeDelta height to the total handed back to the list.
        height += item.GetComponent<RectTransform>().sizeDelta.y;
    }

    private void OnListLoad(ref int index, ref float height)
    {
        ShowData(ref index, ref height);
    }
}
