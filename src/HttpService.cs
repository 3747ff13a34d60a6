/*
 * Runs a Unity WWW download inside a coroutine on the scene object reachable through the static
 * Instance. One callback reports either success with the response text or failure with the error.
 * Instance is assigned in Awake, so AsyncGet is reachable only after that object has awoken.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 网络请求回调：flag为true时data是返回内容
/// </summary>
public delegate void HttpCallback(bool flag, string data);

/// <summary>
/// 网络服务
/// </summary>
public class HttpService : MonoBehaviour
{
    public static HttpService Instance;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// 异步GET请求，在主线程回调
    /// </summary>
    public void AsyncGet(string url, HttpCallback callback)
    {
        StartCoroutine(DoGet(url, callback));
    }

    private IEnumerator DoGet(string url, HttpCallback callback)
    {
        WWW www = new WWW(url);
        yield return www;
        // Any non-null error counts as failure, and the error text goes out as data.
        if (www.error != null)
        {
            callback(false, www.error);
        }
        else
        {
            callback(true, www.text);
        }
    }
}
