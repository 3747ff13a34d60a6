/*
 * Fetches a ranking from a remote HTTP endpoint and shows it as a list. Show calls ServerRank,
 * which builds a GET query from the platform id, the game id and a user key and passes Callback to
 * HttpService.AsyncGet. Callback parses the JSON reply. With code 0 and a non-empty rank_list, it
 * shows the player's rank and loads rows through ShowData and ShowItem. A failed request, a parse
 * error or a non-zero code falls through to a "--" rank with the prompt text shown instead of the
 * list.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class RankControl : MonoBehaviour
{
    public Text PromptText;
    public Text RankText;
    public ListControl ListControl;
    private UnityEngine.Events.UnityAction _close_event;

    private void Awake()
    {
        _close_event = null;
    }

    public void Show(UnityEngine.Events.UnityAction close_event)
    {
        gameObject.SetActive(true);
        _close_event = close_event;

        ServerRank();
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

    private void ServerRank()
    {
        var sb = new StringBuilder();
        sb.Append("http://ranking.example:8080/game/rank.php");
        sb.Append("?plat_id=");
        sb.Append(GameConfig.PlatID);
        sb.Append("&game_id=");
        sb.Append(GameConfig.GameID);
        sb.Append("&user_key=");
        // The user key is the device's unique identifier joined by "-" to DataManager.GetIdent().
        sb.Append(SystemInfo.deviceUniqueIdentifier);
        sb.Append("-");
        sb.Append(GameControl.Instance.DataManager.GetIdent());
        HttpService.Instance.AsyncGet(sb.ToString(), Callback);
    }

    /// <summary>
    /// With flag true the reply is parsed; with flag false the code goes straight to the fallback
    /// at the end.
    /// </summary>
    private void Callback(bool flag, string data)
    {
        if (flag)
        {
            // Any exception while parsing, such as a missing key, a non-integer value or a reply
            // that is not an object, is logged, and the fallback below then runs.
            try
            {
                var table = MiniJson.jsonDecode(data) as Hashtable;
                int code = int.Parse(table["code"].ToString());
                if (code == 0)
                {
                    var list = table["rank_list"] as ArrayList;
                    if (list.Count > 0)
                    {
                        int rank = int.Parse(table["rank"].ToString());
                        ListControl.gameObject.SetActive(true);
                        PromptText.gameObject.SetActive(false);
                        RankText.text = string.Format(HeadMaster.Conf.ConfManager.Instance.PromptKeys["RankShow"], rank);
                        ListControl.LoadData(
                            (ref int index, ref float height) =>
                            {
                                ShowData(list, ref index, ref height);
                            }
                        );
                    }
                    // With code 0 but an empty rank_list, the method returns here and leaves the
                    // display unchanged.
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e.Message);
            }
        }

        // Fallback: the rank line shows "--", the list is hidden and the prompt text is shown.
        RankText.text = string.Format(HeadMaster.Conf.ConfManager.Instance.PromptKeys["RankShow"], "--");
        ListControl.gameObject.SetActive(false);
        PromptText.gameObject.SetActive(true);
    }

    private void ShowData(ArrayList list, ref int index, ref float height)
    {
        foreach (var v in list)
        {
            ShowItem(index, v as Hashtable, ref height);
            ++index;
        }
    }

    private void ShowItem(int index, Hashtable table, ref float height)
    {
        // record1 is looked up as a school level to get its name, and record2 is shown as it is.
        int record1 = int.Parse(table["record1"].ToString());
        int record2 = int.Parse(table["record2"].ToString());
        int year, month, day;
        // The reply's time value is split by TimeManager.DecodeTime; it is shown unpadded, so year
        // 3, month 5, day 12 appears as "3-5-12".
        StageManager.Instance.TimeManager.DecodeTime(
            int.Parse(table["time"].ToString()), 
            out year, 
            out month, 
            out day);
        string level_name = HeadMaster.Conf.ConfManager.Instance.GetSchoolLevel(record1).name;

        var t = ListControl.GetChild(index, "Prefab/RankItem");

        // The first column is the entry's position in list order, counted from 1.
        t.GetChild(0).GetComponent<Text>().text = (index + 1).ToString();
        t.GetChild(1).GetComponent<Text>().text = table["name"].ToString();
        t.GetChild(2).GetComponent<Text>().text = level_name;
        t.GetChild(3).GetComponent<Text>().text = record2.ToString();
        t.GetChild(4).GetComponent<Text>().text = string.Format("{0}-{1}-{2}", year, month, day);
        

        t.gameObject.SetActive(true);
        height += t.GetComponent<RectTransform>().sizeDelta.y;
    }
}
