/*
 * Acts as the app-wide singleton that switches between the start, create and stage panels, holds
 * the game speed and auto-save settings and owns the DataManager. Awake sets defaults, initialises
 * configuration and hides ScreenPanel. Start then shows the start panel, replaces those defaults
 * with values saved in PlayerPrefs and requests the sponsor list over HTTP. SponsorCallback fills
 * a per-level dictionary that RandomSponsor reads. Until that reply arrives, or if it fails,
 * RandomSponsor falls back to a fixed name.
 */
using UnityEngine;
using HeadMaster.Conf;
using HeadMaster.Data;
using System.Collections;
using System.Collections.Generic;

public class GameControl : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so other scripts can use it only after this object's Awake has run.
    /// </summary>
    public static GameControl Instance;
    public GameObject StartPanel;
    public GameObject CreatePanel;
    public GameObject StagePanel;
    public GameObject ScreenPanel;

    /// <summary>
    /// PlayerPrefs keys; auto-save is stored as the int 1 or 0.
    /// </summary>
    private static string AutoSaveKey = "IsAutoSave";
    private static string GameSpeedKey = "GameSpeed";

    private bool _auto_save;
    private int _game_speed;
    private DataManager _data_manager;
    /// <summary>
    /// Sponsor names keyed by level, filled only by SponsorCallback.
    /// </summary>
    private Dictionary<int,List<string>> _sponsor_dict;

    public int FrameRate = 30;

    public bool AutoSave
    {
        get { return _auto_save; }
    }

    public int GameSpeed
    {
        get { return _game_speed; }
    }

    public DataManager DataManager
    {
        get { return _data_manager; }
    }

    void Awake()
    {
        Instance = this;
        // These defaults hold only until Start, where LoadSpeed and LoadAutoSave read the saved
        // values.
        _game_speed = 1;               //默认速度设为1
        _auto_save = true;             //默认开启自动存档
        _data_manager = new DataManager();
        Application.targetFrameRate = FrameRate;
        _sponsor_dict = new Dictionary<int, List<string>>();
        // 配置初始化
        ConfManager.Instance.Init();
        // 初始化游戏界面
        ScreenPanel.SetActive(false);
    }
    //play默认调用的函数
    void Start()
    {
        // 播放起始界面音乐
        SoundControl.Instance.OrderMusic();
        // 显示首界面
        SetPanel(StartPanel);
        // 读取游戏速度
        LoadSpeed();
        // 读取自动存档
        LoadAutoSave();
        // 联网获取赞助商
        ServerSponsor();
    }

    /// <summary>
    /// Hides the three main panels and then shows the given one, so only it stays visible among
    /// them; ScreenPanel is not touched here.
    /// </summary>
    private void SetPanel(GameObject panel)
    {
        StartPanel.SetActive(false);
        CreatePanel.SetActive(false);
        StagePanel.SetActive(false);
        panel.SetActive(true);
    }

    public void Home()
    {
        SetPanel(StartPanel);
    }

    public void Load(SaveItem item, Hashtable data)
    {
        SetPanel(StagePanel);
        StageManager.Instance.StartOld(item, data);
    }

    public void Create(int ident)
    {
        // The ident is stored before the create panel is shown and its Start is called directly.
        _data_manager.SetIdent(ident);
        SetPanel(CreatePanel);
        CreatePanel.GetComponent<CreateManager>().Start();
    }

    public void Join(string name)
    {
        SetPanel(StagePanel);
        StageManager.Instance.StartNew(name);
    }

    /// <summary>
    /// The speed is written to PlayerPrefs at once; StageManager is refreshed only if one exists,
    /// so on the start screen that step is skipped.
    /// </summary>
    public void SetSpeed(int speed)
    {
        _game_speed = speed;
        PlayerPrefs.SetInt(GameSpeedKey, speed);
        PlayerPrefs.Save();
        if (null != StageManager.Instance)
        {
            StageManager.Instance.RefreshSet();
        }
    }

    public void SetAutoSave(bool flag)
    {
        // Writes 1 or 0, matching LoadAutoSave, which treats any value other than 1 as off.
        if (true == flag)
        {
            PlayerPrefs.SetInt(AutoSaveKey, 1);
            PlayerPrefs.Save();
        }
        else
        {
            PlayerPrefs.SetInt(AutoSaveKey, 0);
            PlayerPrefs.Save();
        }
        _auto_save = flag;
    }

    /// <summary>
    /// Random.Range with int arguments excludes the maximum, so three names give an index of 0, 1
    /// or 2; a missing level or an empty list returns the default name.
    /// </summary>
    public string RandomSponsor(int level)
    {
        string res = "示例开发组";
        if (!_sponsor_dict.ContainsKey(level) || _sponsor_dict[level].Count == 0)
        {
            return res;
        }
        int count = _sponsor_dict[level].Count;
        return _sponsor_dict[level][Random.Range(0, count)];
    }

    private void LoadSpeed()
    {
        if (PlayerPrefs.HasKey(GameSpeedKey))
        {
            _game_speed = PlayerPrefs.GetInt(GameSpeedKey);
        }
        else
        {
            _game_speed = 1;               //默认速度设为1
        }
    }

    private void LoadAutoSave()
    {
        if (PlayerPrefs.HasKey(AutoSaveKey))
        {
            if (1 == PlayerPrefs.GetInt(AutoSaveKey))
            {
                _auto_save = true;
            }
            else
            {
                _auto_save = false;
            }
        }
        else
        {
            _auto_save = true;         //默认开启自动存档
        }
    }

    // 初始登陆服务器
    private void ServerLogin()
    {
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        builder.Append("http://game.example:8080/login.php");
        builder.Append("?plat_id=");
        builder.Append(GameConfig.PlatID);
        builder.Append("&game_id=");
        builder.Append(GameConfig.GameID);
        builder.Append("&login_ip=");
        builder.Append(Network.player.ipAddress);
        builder.Append("&user_key=");
        builder.Append(SystemInfo.deviceUniqueIdentifier);
        HttpService.Instance.AsyncGet(builder.ToString(), LoginCallback);
    }

    // 联网获取赞助商
    private void ServerSponsor()
    {
        // The reply is handled later by SponsorCallback; nothing waits for it here.
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        builder.Append("http://yxzm.example:8080/yxzm/sponsor.php");
        builder.Append("?plat_id=");
        builder.Append(GameConfig.PlatID);
        HttpService.Instance.AsyncGet(builder.ToString(), SponsorCallback);
    }

    /// <summary>
    /// Parses the reply's code field; a parse error is only logged and no state changes.
    /// </summary>
    private void LoginCallback(bool flag, string data)
    {
        if (true == flag)
        {
            try
            {
                Hashtable table = MiniJson.jsonDecode(data) as Hashtable;
                int code = int.Parse(table["code"].ToString());
                if (0 == code)
                {
                    return;
                }
            }
            catch (System.Exception e) { Debug.LogError(e.Message); }
        }
    }

    /// <summary>
    /// Expects a JSON object with level numbers as keys and arrays of names as values; for example
    /// {"2":["A","B"]} sets _sponsor_dict[2] to A and B. A level in the reply replaces its old
    /// list, and levels absent from the reply keep theirs. An exception stops the loop, and levels
    /// already added stay in place.
    /// </summary>
    private void SponsorCallback(bool flag, string data)
    {
        if (true == flag)
        {
            try
            {
                Hashtable table = MiniJson.jsonDecode(data) as Hashtable;
                foreach (DictionaryEntry pair in table)
                {
                    int level = int.Parse(pair.Key.ToString());
                    _sponsor_dict[level] = new List<string>();
                    ArrayList list = pair.Value as ArrayList;
                    foreach (var item in list)
                    {
                        _sponsor_dict[level].Add(item.ToString());
                    }
                }
            }
            catch (System.Exception e) { Debug.LogError(e.Message); }
        }
    }
}
