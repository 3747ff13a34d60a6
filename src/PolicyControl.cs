/*
 * Lists school policies, grouped by a config dictionary, and lets the player adopt or cancel them.
 * If a group has a shown policy that is active, only its first active one is listed, with a cancel
 * button. Otherwise every shown policy in the group is listed, each with an adopt button. Adopting
 * opens a prompt whose confirm pays the cost and sets the policy, while cancelling deletes it at
 * once. After either change ListControl.LoadData is called again, so the list is rebuilt from the
 * current policy state.
 */
using HeadMaster.Conf;
using UnityEngine;
using UnityEngine.UI;

public class PolicyControl : MonoBehaviour
{
    public ListControl ListControl;
    public PromptControl PromptControl;

    private UnityEngine.Events.UnityAction _close_event;

    private void Awake()
    {
        _close_event = null;
    }

	public void Show(UnityEngine.Events.UnityAction close_event)
    {
        gameObject.SetActive(true);
        _close_event = close_event;

		ListControl.LoadData(LoadPolicyItems);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void OnCloseClick()
    {
        Hide();
        if(_close_event != null)
        {
            _close_event();
        }
    }

    private void ShowData(ref int index, ref float height)
    {
        bool is_exist = false;
        var pi = StageManager.Instance.SchoolInfo.PolicyInfo;

        // Each value is one group of policies; entries whose show is 0 are never listed.
        foreach (var dict in ConfManager.Instance.SchoolPolicys.Values)
        {
            is_exist = false;
            foreach (var conf in dict.Values)
            {
                // The first active, shown entry wins; for example, a group with A inactive and B
                // and C active lists only B, with a cancel button.
                if(conf.show != 0 && pi.HasExist(conf.id))
                {
                    ShowItem(index, conf, true, ref height);
                    ++index;
                    is_exist = true;
                    break;
                }
            }

            // Skipping the second pass keeps a group with an active policy from also listing its
            // other policies.
            if (is_exist)
            {
                continue;
            }

            foreach (var conf in dict.Values)
            {
                if(conf.show != 0)
                {
                    ShowItem(index, conf, false, ref height);
                    ++index;
                }
            }
        }
    }

    private void ShowItem(int index, SchoolPolicy conf, bool exist, ref float height)
    {
        var t = ListControl.GetChild(index, "Prefab/PolicyItem");

        var tag_text = t.GetChild(0).GetComponent<Text>();
        var detail_text = t.GetChild(1).GetComponent<Text>();
        var button = t.GetChild(2).GetComponent<Button>();

        tag_text.text = conf.id.ToString();
        detail_text.text = conf.name;
        // Listeners are cleared first so that a row object that already had a handler runs only
        // the new action on click.
        button.onClick.RemoveAllListeners();
        if (exist)
        {
            button.transform.GetChild(0).GetComponent<Text>().text = conf.unuse;
            // The lambda captures this row's conf, so each button acts on its own policy.
            button.onClick.AddListener(
                () =>
                {
                    OnCancelClick(conf);
                }
                );
        }
        else
        {
            button.transform.GetChild(0).GetComponent<Text>().text = conf.use;
            button.onClick.AddListener(
                () =>
                {
                    OnHandleClick(conf);
                }
            );
        }

        t.gameObject.SetActive(true);

        height += t.GetComponent<RectTransform>().sizeDelta.y;
    }

    private void OnCancelClick(SchoolPolicy conf)
    {
        StageManager.Instance.SchoolInfo.PolicyInfo.DelPolicy(conf.id);
        ListControl.LoadData(ReloadAfterCancel);
    }

    private void OnHandleClick(SchoolPolicy conf)
    {
        // Prompt text and button labels come from the prompt entry named by the policy's config.
        var pi = ConfManager.Instance.PromptInfos[conf.prompt];
        PromptControl.SetTitle(pi.title);
        PromptControl.SetContent(pi.content);
        PromptControl.SetButton(
            PromptButton.Left,
            pi.left,
            OnHandleCancel
            );
        PromptControl.SetButton(
            PromptButton.Right,
            pi.right,
            () =>
            {
                OnHandleConcfirm(conf);
            }
            );

        PromptControl.Show();
    }

    private void OnHandleCancel()
    {
        PromptControl.Hide();
    }

    private void OnHandleConcfirm(SchoolPolicy conf)
    {
        // When DecreaseMoney returns false, the prompt stays open with the MoneyLess message and
        // the policy is not set.
        if(!StageManager.Instance.SchoolInfo.DecreaseMoney(conf.cost))
        {
            PromptControl.SetPrompt(ConfManager.Instance.PromptKeys["MoneyLess"]);
            return;
        }

        PromptControl.Hide();

        // The policy is stored with its configured day value, and the list is then rebuilt so this
        // group shows the cancel button.
        StageManager.Instance.SchoolInfo.PolicyInfo.SetPolicy(conf.id, conf.day);
        ListControl.LoadData(ReloadAfterConfirm);
    }
	/// <summary>
	/// All three loaders rebuild the list through ShowData.
	/// </summary>
	private void LoadPolicyItems(ref int index, ref float height)
    {
        ShowData(ref index, ref height);
    }

	private void ReloadAfterCancel(ref int index, ref float height)
    {
        ShowData(ref index, ref height);
    }

	private void ReloadAfterConfirm(ref int index, ref float height)
    {
        ShowData(ref index, ref height);
    }
}
