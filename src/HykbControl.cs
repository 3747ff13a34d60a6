/*
 * Implements IAppHandler by filling an IAppControl's expected and unwanted lists from a remote
 * api.php JSON reply, and shows a hidden prompt panel when told of a check error. AsyncLoad stores
 * the control, clears both lists and starts the AsyncGet coroutine. AsyncGet downloads the reply
 * and hands it to ParseJson, which appends each "expected" entry and each "undesirable" entry.
 * AsyncGet then calls AppendCompleted. Handle later shows the panel for the two error states, and
 * the panel's button opens a fixed page. SyncGet performs the same fetch and parse as a blocking
 * HttpWebRequest.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using System.Collections;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System;
using System.IO;

public class HykbControl : MonoBehaviour, IAppHandler
{
    #region Private Fields

    /// <summary>
    /// hykb提示面板
    /// </summary>
    private GameObject _hykb_panel;

    /// <summary>
    /// app_control
    /// </summary>
    private IAppControl _app_control;

    #endregion


    #region Private  Methods

    /// <summary>
    /// awake
    /// </summary>
    private void Awake()
    {
        // The canvas and panel are found by name and path. The panel is switched off here, so it
        // only becomes visible when Handle reports an error state.
        GameObject canvas           = GameObject.Find("Canvas");
        _hykb_panel                 = canvas.transform.Find("HykbPanel").gameObject;
        _hykb_panel.SetActive(false);

        Button btn_goto             = _hykb_panel.transform.Find("BackImage/MsgPanel/GotoButton").gameObject.GetComponent<Button>();
        btn_goto.onClick.AddListener(OnGotoClick);
    }

    /// <summary>
    /// goto
    /// </summary>
    private void OnGotoClick()
    {
        Application.OpenURL("https://m.3839.com/a/106261.htm");
    }

    /// <summary>
    /// 同步请求
    /// </summary>
    private bool SyncGet(string host, string url, string data)
    {
        try
        {
            url = host + url + "api.php" + (data == string.Empty ? string.Empty : "?gid=") + data;
            HttpWebRequest request = null;
            if (url.StartsWith("https", StringComparison.OrdinalIgnoreCase))
            {
                // This assigns the process-wide ServicePointManager callback, so it applies to
                // every later HTTPS request in the app domain, not just this one. CheckHttps
                // accepts a certificate only when there are no SSL policy errors.
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckHttps);
                request                 = WebRequest.Create(url) as HttpWebRequest;
                request.ProtocolVersion = HttpVersion.Version10;
            }
            else
            {
                request = WebRequest.Create(url) as HttpWebRequest;
            }
            // The timeout is 10000 ms, so GetResponse gives up after 10 seconds and the catch
            // below runs.
            request.Timeout                 = 10000;
            request.AllowAutoRedirect       = true;
            request.UserAgent               = "Mozilla/4.0 (compatible; MSIE 7.0; Windows NT 5.2; .NET CLR 1.1.4322; .NET CLR 2.0.50727)";
            request.Accept                  = "*/*";
            request.Method                  = "GET";
            request.ContentType             = "text/html;charset=UTF-8";
            HttpWebResponse response        = (HttpWebResponse)request.GetResponse();
            Stream stream                   = response.GetResponseStream();
            StreamReader reader             = new StreamReader(stream, Encoding.GetEncoding("utf-8"));
            string responseString           = reader.ReadToEnd();
            reader.Close();
            stream.Close();
            response.Close();

            // Parsed entries go straight into _app_control. True is returned only if the request,
            // the read and the parse all finish without throwing.
            ParseJson(responseString);

            return true;
        }
        catch (Exception exp)
        {
            Debug.LogError(exp.Message);

            // Both lists are cleared on any failure, so entries that ParseJson appended before it
            // threw are not kept. This uses _app_control, which only AsyncLoad assigns.
            _app_control.ResetExpected();
            _app_control.ResetUnwanted();

            return false;
        }
    }

    /// <summary>
    /// 异步请求
    /// </summary>
    private IEnumerator AsyncGet(string host, string url, string data)
    {
        url         = host + url + "api.php" + (data == string.Empty ? string.Empty : "?gid=") + data;
        WWW www     = new WWW(url);
        // The coroutine pauses here until the download finishes or fails.
        yield return www;
        // On a network error the lists stay as AsyncLoad reset them, which is empty.
        if (www.error != null)
        {
            Debug.LogError(www.error);
        }
        else
        {
            try
            {
                ParseJson(www.text);
            }
            catch (Exception exp)
            {
                Debug.LogError(exp.Message);

                _app_control.ResetExpected();
                _app_control.ResetUnwanted();
            }
        }
        // This runs on success, on a network error and on a parse error alike, so the control is
        // always told the load has finished.
        _app_control.AppendCompleted();
    }

    /// <summary>
    /// The reply must decode to a JSON object, and each of the two arrays is optional. Example:
    /// {"expected":["a"],"undesirable":["b","c"]} calls AppendExpected("a"), then
    /// AppendUnwanted("b") and AppendUnwanted("c"). Elements are appended via ToString in array
    /// order. A null or empty reply returns with no change.
    /// </summary>
    private void ParseJson(string data)
    {
        if (string.IsNullOrEmpty(data))
        {
            return;
        }

        Hashtable json      = MiniJson.jsonDecode(data) as Hashtable;
        if (json.ContainsKey("expected"))
        {
            ArrayList array  = json["expected"] as ArrayList;
            for(int i=0;i<array.Count;i++)
            {
                _app_control.AppendExpected(array[i].ToString());
            }
        }
        if (json.ContainsKey("undesirable"))
        {
            ArrayList array  = json["undesirable"] as ArrayList;
            for (int i = 0; i < array.Count; i++)
            {
                _app_control.AppendUnwanted(array[i].ToString());
            }
        }
    }

    private bool CheckHttps(object sender,X509Certificate certificate,X509Chain chain,SslPolicyErrors error)
    {
        return error == SslPolicyErrors.None;
    }

    #endregion


    #region Public Methods

    /// <summary>
    /// This must be the first call, because every other path uses the control stored here. Both
    /// lists are cleared before the fetch starts, so a failed fetch leaves them empty rather than
    /// stale.
    /// </summary>
    public void AsyncLoad(IAppControl control)
    {
        _app_control    = control;

        _app_control.ResetExpected();
        _app_control.ResetUnwanted();

        StartCoroutine(AsyncGet("https://huodong3.3839.com","/qudao/kuaibao/","106261"));
    }

    /// <summary>
    /// Only ExpectedErr and UnwantedErr show the panel. Other states are ignored, and nothing here
    /// hides the panel again.
    /// </summary>
    public void Handle(AppCheck state)
    {
        switch (state)
        {
            case AppCheck.ExpectedErr:
            case AppCheck.UnwantedErr:
                _hykb_panel.SetActive(true);
                break;
        }
    }

    #endregion
}
