/*
 * Shows a panel that lists every configured school corpor with its id, name and description and
 * one action button per row, plus a text with the current student-quality effect of the corpors in
 * place. Show stores the close callback and gives ListControl a callback that fills the rows. Each
 * row's button either dismisses an existing corpor or opens prompts that may lead to creating one.
 * After an add or a delete, ShowChange and ShowItem redraw only the effect text and that one row.
 * One PromptControl is reused for every limit and confirm dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class CorporControl : MonoBehaviour {
    public Text ChangeText = null;
    public ListControl ListControl = null;
    public PromptControl PromptControl = null;

    /// <summary>
    /// Callback from the latest Show, run after the panel hides on close; it stays null if Show was
    /// never called.
    /// </summary>
    private UnityAction _close_event = null;

    void Awake() {
        _close_event = null;
    }

    public void Show(UnityAction close_event) {
        gameObject.SetActive(true);
        _close_event = close_event;

        ShowChange();
        // index and height are passed by reference so ShowData can advance the row index and add
        // up row heights for ListControl.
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
            _close_event.Invoke();
        }
    }

    private void ShowChange() {
        // F1 shows one decimal place, e.g. an effect of 3 shows "3.0" and 2.46 shows "2.5".
        ChangeText.text = string.Format("{0:F1}", StageManager.Instance.SchoolInfo.CorporInfo.GetEffect((int)HeadMaster.Conf.EffectType.StudentQualt));
    }

    private void ShowData(ref int index, ref float height) {
        // One row per SchoolCorpors entry, in the dictionary's enumeration order, with index
        // counting on from the value the caller passed in.
        foreach (var conf in HeadMaster.Conf.ConfManager.Instance.SchoolCorpors.Values) {
            ShowItem(index, conf, ref height);
            ++index;
        }
    }

    private void ShowItem(int index, HeadMaster.Conf.SchoolCorpor conf, ref float height) {
        Transform child = ListControl.GetChild(index, "Prefab/CorporItem");
        child.GetChild(0).GetComponent<Text>().text = conf.id.ToString();
        child.GetChild(1).GetComponent<Text>().text = conf.name;
        child.GetChild(2).GetComponent<Text>().text = conf.desc;
        Button button = child.GetChild(3).GetComponent<Button>();
        // Row objects are reused, so old listeners are removed first; otherwise a redrawn row
        // would fire both the old and the new handler.
        button.onClick.RemoveAllListeners();
        button.enabled = true;
        button.transform.GetChild(0).gameObject.SetActive(true);

        // Label and action follow the current state: an existing corpor shows conf.dismiss and
        // deletes, a missing one shows conf.create and starts the creation prompts.
        if (StageManager.Instance.SchoolInfo.CorporInfo.HasExist(conf.id)) {
            button.transform.GetChild(0).GetComponent<Text>().text = conf.dismiss;
            button.onClick.AddListener(delegate() {
                OnDismissClick(index, conf);
            });
        }
        else {
            button.transform.GetChild(0).GetComponent<Text>().text = conf.create;
            button.onClick.AddListener(delegate() {
                OnCreateClick(index, conf);
            });
        }

        child.gameObject.SetActive(true);
        // This only raises the accumulator passed in; redraws from click handlers pass a local
        // zero that is then dropped.
        height += child.GetComponent<RectTransform>().sizeDelta.y;
    }

    private void OnDismissClick(int index, HeadMaster.Conf.SchoolCorpor conf) {
        // While SchoolInfo.Teach is false, dismiss and create both show the TeachLimit prompt and
        // change nothing.
        if (!StageManager.Instance.SchoolInfo.Teach) {
            HeadMaster.Conf.PromptInfo promptInfo = HeadMaster.Conf.ConfManager.Instance.PromptInfos["TeachLimit"];
            PromptControl.SetTitle(promptInfo.title);
            PromptControl.SetContent(promptInfo.content);
            PromptControl.SetButton(PromptButton.Middle, promptInfo.middle, OnCancelHandle);
            PromptControl.Show();
            return;
        }

        float height = 0;
        // Delete first, then refresh the effect text and rebuild just this row so its button
        // switches to create.
        StageManager.Instance.SchoolInfo.CorporInfo.DelCorpor(conf.id);
        ShowChange();
        ShowItem(index, conf, ref height);
    }

    private void OnCreateClick(int index, HeadMaster.Conf.SchoolCorpor conf) {
        HeadMaster.Data.SchoolInfo info = StageManager.Instance.SchoolInfo;

        if (!StageManager.Instance.SchoolInfo.Teach) {
            HeadMaster.Conf.PromptInfo promptInfo = HeadMaster.Conf.ConfManager.Instance.PromptInfos["TeachLimit"];
            PromptControl.SetTitle(promptInfo.title);
            PromptControl.SetContent(promptInfo.content);
            PromptControl.SetButton(PromptButton.Middle, promptInfo.middle, OnCancelHandle);
            PromptControl.Show();
            return;
        }

        // The level check runs after the Teach check; the prompt names the required level by
        // looking up SchoolLevels with conf.limit.
        if (info.Level < conf.limit) {
            HeadMaster.Conf.PromptInfo promptInfo = HeadMaster.Conf.ConfManager.Instance.PromptInfos["LevelLimit"];
            PromptControl.SetTitle(promptInfo.title);
            PromptControl.SetContent(string.Format(promptInfo.content, HeadMaster.Conf.ConfManager.Instance.SchoolLevels[conf.limit].name));
            PromptControl.SetButton(PromptButton.Middle, promptInfo.middle, OnCancelHandle);
            PromptControl.Show();
            return;
        }
        {
            // Passing the checks only opens a confirmation built from the corpor's own prompt key;
            // the corpor is added only when the right button calls OnCreateConcfirm.
            HeadMaster.Conf.PromptInfo promptInfo = HeadMaster.Conf.ConfManager.Instance.PromptInfos[conf.prompt];
            PromptControl.SetTitle(promptInfo.title);
            PromptControl.SetContent(string.Format(promptInfo.content, conf.name, conf.desc));
            PromptControl.SetButton(PromptButton.Left, promptInfo.left, OnCancelHandle);
            PromptControl.SetButton(PromptButton.Right, promptInfo.right, delegate() {
                OnCreateConcfirm(index, conf);
            });
            PromptControl.Show();
        }
    }

    private void OnCancelHandle() {
        PromptControl.Hide();
    }

    private void OnCreateConcfirm(int index, HeadMaster.Conf.SchoolCorpor conf) {
        float height = 0;
        // The prompt is hidden before the add, then the effect text and this row are redrawn so
        // the button switches to dismiss.
        PromptControl.Hide();
        StageManager.Instance.SchoolInfo.CorporInfo.AddCorpor(conf.id);
        ShowChange();
        ShowItem(index, conf, ref height);
    }
}
