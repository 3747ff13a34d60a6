/*
 * Lists the employ options from config, each with a button that either hires the option or stops
 * it, depending on whether the school's teacher info already has it. Hiring goes through
 * PromptControl. If the school is below the option's limit, it shows a level-limit notice;
 * otherwise it shows a cost confirmation whose right button deducts money and starts the hire.
 * Every change reloads the list through ListControl so the buttons reflect the new state. Close
 * hides the panel and then invokes the callback passed to Show.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using HeadMaster.Conf;
using HeadMaster.Data;

public class EmployControl : MonoBehaviour
{
    public ListControl  ListControl;
    public PromptControl PromptControl;

    private UnityAction _close_event;

    private void Awake()
    {
        _close_event    = null;
    }

    public void Show(UnityAction close_event)
    {
        gameObject.SetActive(true);

        _close_event    = close_event;
        ListControl.LoadData(onDataLoad);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void OnCloseClick()
    {
        Hide();
        if (null != _close_event)
        {
            _close_event.Invoke();
        }
    }

    private void ShowData(ref int index, ref float height)
    {
        TeacherInfo teacher_info = StageManager.Instance.SchoolInfo.TeacherInfo;
        foreach (EmployItem conf in ConfManager.Instance.EmployItems.Values)
        {
            // Whether the option is already active decides the row's button label and which action
            // the button runs.
            ShowItem(index, conf, teacher_info.IsEmploy(conf.id), ref height);
            index++;
        }
    }

    private void onDataLoad(ref int index, ref float height)
    {
        ShowData(ref index, ref height);
    }

    private void ShowItem(int index, EmployItem conf, bool exist, ref float height)
    {
        Transform item      = ListControl.GetChild(index, "Prefab/EmployItem");
        Text id_text        = item.GetChild(0).GetComponent<Text>();
        Text name_text      = item.GetChild(1).GetComponent<Text>();
        Button button       = item.GetChild(2).GetComponent<Button>();

        id_text.text        = conf.id.ToString();
        name_text.text      = conf.name;

        // Clearing first keeps a row's button from collecting one more handler each time the list
        // reloads, which would make a single click run both the old and the new action.
        button.onClick.RemoveAllListeners();
        if (exist)
        {
            button.transform.GetChild(0).GetComponent<Text>().text = conf.unuse;
            button.onClick.AddListener(() => { OnCancelClick(conf); });
        }
        else
        {
            button.transform.GetChild(0).GetComponent<Text>().text = conf.use;
            button.onClick.AddListener(() => { OnHandleClick(conf); });
        }

        item.gameObject.SetActive(true);

        height += item.GetComponent<RectTransform>().sizeDelta.y;
    }

    private void OnCancelClick(EmployItem conf)
    {
        // Stopping needs no confirmation and gives no refund; the reload switches the button back
        // to the hire label.
        StageManager.Instance.SchoolInfo.TeacherInfo.StopEmploy(conf.id);
        ListControl.LoadData(onDataLoad);
    }

    private void OnHandleClick(EmployItem conf)
    {
        SchoolInfo info = StageManager.Instance.SchoolInfo;
        // When the school level is below the option's required level, only an informational prompt
        // is shown. It names the required level from config and has one button that closes it.
        if (info.Level < conf.limit)
        {
            PromptInfo prompt = ConfManager.Instance.PromptInfos["LevelLimit"];
            PromptControl.SetTitle(prompt.title);
            PromptControl.SetContent(string.Format(prompt.content, ConfManager.Instance.SchoolLevels[conf.limit].name));
            PromptControl.SetButton(PromptButton.Middle, prompt.middle, OnHandleCancel);
            PromptControl.Show();
        }
        else
        {
            PromptInfo prompt = ConfManager.Instance.PromptInfos[conf.prompt];
            PromptControl.SetTitle(prompt.title);
            PromptControl.SetContent(string.Format(prompt.content, HeadMaster.Base.CommonTool.ValueToCStr(conf.cost)));
            PromptControl.SetButton(PromptButton.Left, prompt.left, OnHandleCancel);
            PromptControl.SetButton(PromptButton.Right, prompt.right, () => { OnHandleConcfirm(conf); });
            PromptControl.Show();
        }
    }

    private void OnHandleCancel()
    {
        PromptControl.Hide();
    }

    private void OnHandleConcfirm(EmployItem conf)
    {
        // If the money can't be taken, the prompt stays open, its text is replaced by the
        // MoneyLess message, and nothing is hired.
        if (!StageManager.Instance.SchoolInfo.DecreaseMoney(conf.cost))
        {
            PromptControl.SetPrompt(ConfManager.Instance.PromptKeys["MoneyLess"]);
            return;
        }

        PromptControl.Hide();
        // Money is deducted before the hire starts; the reload then shows the stop action for this
        // option.
        StageManager.Instance.SchoolInfo.TeacherInfo.StartEmploy(conf.id);
        ListControl.LoadData(onDataLoad);
    }
}
