/*
 * Holds game information and update links, starting with built-in defaults and then overriding
 * them from a remote JSON text file. Awake sets the static Instance and the defaults, with the
 * current version taken from Application.version. Start calls Load, which requests the file
 * through HttpService. Callback reads the entry under key "1", replaces any URLs, version and
 * active flag it contains, and sets CanUpdate when the remote version is newer in its major or
 * minor number. _load_state is -1 before loading or after a failure, 0 while loading and 1 once a
 * reply has been handled.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 游戏信息控制
/// </summary>
public class InfoControl : MonoBehaviour {

    #region Public Field

    public static InfoControl Instance;

    #endregion

    #region Private Field

    private int _load_state;

    /// <summary>
    /// 是否需要激活
    /// </summary>
    private bool _can_active;

    /// <summary>
    /// 是否需要更新
    /// </summary>
    private bool _can_update;

    /// <summary>
    /// 新版本
    /// </summary>
    private string _version_new;

    /// <summary>
    /// 可现有版本
    /// </summary>
    private string _version_now;

    /// <summary>
    /// 更新url
    /// </summary>
    private string _update_url;

    /// <summary>
    /// 官网url
    /// </summary>
    private string _other_url;

    /// <summary>
    /// 论坛url
    /// </summary>
    private string _forum_url;


    #endregion


    #region Public Propertys

    public bool CanActive
    {
        get { return _can_active; }
    }
    public bool CanUpdate
    {
        get { return _can_update; }
    }
    public string VersionNew
    {
        get { return _version_new; }
    }
    public string VersionNow
    {
        get { return _version_now; }
    }
    public string UpdateUrl
    {
        get { return _update_url; }
    }
    public string OtherUrl
    {
        get { return _other_url; }
    }
    public string ForumUrl
    {
        get { return _forum_url; }
    }

    #endregion


    #region Private Methods

    /// <summary>
    /// Awake
    /// </summary>
    private void Awake()
    {
        // Instance is the last Awake to run, so a second copy in the scene would replace the
        // first.
        Instance        = this;
        _load_state     = -1;
        _other_url      = string.Empty;
        _forum_url      = string.Empty;
        _update_url     = string.Empty;
        _can_active     = true;
        _can_update     = false;
        _version_now    = Application.version;
        _version_new    = _version_now;

        // These defaults stay in effect when the remote file cannot be fetched or parsed.
        _forum_url      = "https://bbs.3839.com/forum-142.htm";
        _update_url     = "https://www.3839.com/a/106261.htm";
    }

    /// <summary>
    /// Start
    /// </summary>
    private void Start()
    {
        Load();
    }

    /// <summary>
    /// Update
    /// </summary>
    private void Update() {
		
	}

    /// <summary>
    /// 加载
    /// </summary>
    private void Load()
    {
        _load_state                     = 0;
        string cmd_url                  = "http://yxzm.renroren.top:8080/yxzm/game.txt";
        HttpService.Instance.AsyncGet(cmd_url, Callback);
    }

    /// <summary>
    /// 请求回调
    /// </summary>
    /// <param name="flag"></param>
    /// <param name="data"></param>
    private void Callback(bool flag,string data)
    {
        if (flag)
        {
            try
            {
                //当前游戏编号
                string game_tip         = 1.ToString();
                Hashtable json          = MiniJson.jsonDecode(data) as Hashtable;
                if (json.ContainsKey(game_tip))
                {
                    json                = json[game_tip] as Hashtable;
                    // If that entry is not an object, this returns before _load_state is set, so
                    // it stays at 0.
                    if (json == null)
                    {
                        return;
                    }
                    //新版本号
                    if (json.ContainsKey("version"))
                    {
                        _version_new = json["version"].ToString();
                    }
                    //更新url
                    if (json.ContainsKey("update"))
                    {
                        _update_url = json["update"].ToString();
                    }
                    //官网url
                    if (json.ContainsKey("other"))
                    {
                        _other_url = json["other"].ToString();
                    }
                    //论坛url
                    if (json.ContainsKey("forum"))
                    {
                        _forum_url  = json["forum"].ToString();
                    }
                    //可激活
                    if (json.ContainsKey("active"))
                    {
                        // The "active" value is parsed as an integer, and any value above 0 allows
                        // activation.
                        _can_active = int.Parse(json["active"].ToString()) > 0;
                    }
                    //检查是否可更新
                    string[] new_strs   = _version_new.Split(new char[] { '.' });
                    string[] old_strs   = _version_now.Split(new char[] { '.' });
                    if (int.Parse(new_strs[0]) > int.Parse(old_strs[0]))
                    {
                        _can_update = true;
                    }
                    else if (int.Parse(new_strs[0]) == int.Parse(old_strs[0])
                        && int.Parse(new_strs[1]) > int.Parse(old_strs[1]))
                    {
                        _can_update = true;
                    }   
                }
                // This is also reached when key "1" is absent, so the load counts as done with the
                // defaults kept.
                _load_state         = 1;

                return;
            }
            catch (Exception exp)
            {
                Debug.LogError(exp.Message);
            }
        }

        // This is reached when the request fails or parsing throws.
        _load_state                 = -1;
    }
    #endregion

}
