/*
 * Checks installed packages against two lists and hands an AppCheck verdict to an IAppHandler.
 * Awake creates both lists and attaches a HykbControl as the handler. Start then passes this
 * object to the handler's AsyncLoad as its IAppControl. The Append and Reset methods fill or empty
 * the lists, and AppendCompleted evaluates them through AppManager and reports the outcome to the
 * handler's Handle.
 */
using System.Collections.Generic;
using UnityEngine;

public class AppControl : MonoBehaviour, IAppControl
{
    public static AppControl Instance;

    private IAppHandler _app_handler = null;

    private List<string> _expected_list = null;

    private List<string> _unwanted_list = null;

    private void Awake()
    {
        Instance = this;
        _expected_list = new List<string>();
        _unwanted_list = new List<string>();
        _app_handler = gameObject.AddComponent<HykbControl>();
    }

    private void Start()
    {
        // Start runs after Awake, so both lists exist before the handler can call AppendExpected
        // or AppendUnwanted.
        if (_app_handler != null)
        {
            _app_handler.AsyncLoad(this);
        }
    }

    public void AppendExpected(string package)
    {
        _expected_list.Add(package);
    }

    public void AppendUnwanted(string package)
    {
        _unwanted_list.Add(package);
    }

    public void ResetExpected()
    {
        _expected_list.Clear();
    }

    public void ResetUnwanted()
    {
        _unwanted_list.Clear();
    }

    public void AppendCompleted()
    {
        // An expected list passes if at least one package has any status other than UnExist, and
        // an empty list passes. An unwanted package fails only on an exact Exist status. Example:
        // with expected {a, b}, where a is UnExist and b is Exist, the expected check passes;
        // unwanted {c}, with c Exist, then yields UnwantedErr.
        AppCheck check = AppCheck.Success;
        if (_expected_list.Count > 0)
        {
            check = AppCheck.ExpectedErr;
            foreach (string package in _expected_list)
            {
                if (AppManager.Instance.IsExist(package) != AppStatus.UnExist)
                {
                    check = AppCheck.Success;
                    break;
                }
            }
        }
        // Unwanted packages are checked only when the expected check passed, so ExpectedErr takes
        // precedence over UnwantedErr.
        if (check == AppCheck.Success)
        {
            foreach (string package in _unwanted_list)
            {
                if (AppManager.Instance.IsExist(package) == AppStatus.Exist)
                {
                    check = AppCheck.UnwantedErr;
                    break;
                }
            }
        }
        if (_app_handler != null)
        {
            _app_handler.Handle(check);
        }
    }
}
