/*
 * PayControl is a singleton that wraps a CodeControl component, which it adds to its own
 * GameObject in Awake; the payment status and code activation both go through that component. Buy
 * and Restore only store a callback. A successful Active runs OnCallback, which applies the paid
 * effects and then invokes the stored callback once and clears it. Errors from the code component
 * are logged and read as false.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 付费接口
/// </summary>
public class PayControl : MonoBehaviour
{
    /// <summary>
    /// 静态接口
    /// </summary>
    public static PayControl Instance;

    /// <summary>
    /// 回调方法
    /// </summary>
    private PayCallback _call_back;

    /// <summary>
    /// 码控件
    /// </summary>
    private CodeControl _code_instance;

    #region 属性方法

    /// <summary>
    /// 随机码
    /// </summary>
    public string RandomKey
    {
        // Depends on Awake having added CodeControl, and this getter has no exception handling of
        // its own.
        get { return _code_instance.RandomKey; }
    }

    #endregion

    #region 接口方法

    /// <summary>
    /// 唤醒方法
    /// </summary>
    private void Awake()
    {
        // Each Awake overwrites Instance, so the most recently woken PayControl is the one reached
        // statically.
        Instance = this;
        _call_back = null;
        try
        {
            // The added component lives on this GameObject and shares its lifetime.
            _code_instance = gameObject.AddComponent<CodeControl>();
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.Message);
        }
    }

    /// <summary>
    /// 付费状态
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public bool IsPay(PayType type)
    {
        try
        {
            // The result comes from the code component's activation state alone.
            return _code_instance.IsActive();
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.Message);
        }

        return false;
    }

    /// <summary>
    /// 付费购买
    /// </summary>
    /// <param name="type"></param>
    /// <param name="call"></param>
    public void Buy(PayType type, PayCallback call)
    {
        try
        {
            // A later Buy or Restore replaces this callback, which fires only after a successful
            // Active.
            _call_back = call;
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.Message);
        }
    }

    /// <summary>
    /// 付费恢复
    /// </summary>
    /// <param name="type"></param>
    /// <param name="call"></param>
    public void Restore(PayType type, PayCallback call)
    {
        try
        {
            _call_back = call;
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.Message);
        }
    }

    /// <summary>
    /// 付费激活
    /// </summary>
    /// <param name="type"></param>
    /// <param name="code"></param>
    /// <returns></returns>
    public bool Active(PayType type, string code)
    {
        try
        {
            // On success, the paid effects and the stored callback run before true is returned.
            bool bool_result = _code_instance.Active(code);
            if (bool_result) OnCallback(PayResult.AllSuccess);

            return bool_result;
        }
        catch (Exception ex)
        {
            Debug.LogError(ex.Message);
        }

        return false;
    }

    /// <summary>
    /// 回调方法
    /// </summary>
    /// <param name="type"></param>
    private void OnCallback(PayResult type)
    {
        switch (type)
        {
            // AllSuccess applies both single effects: the banner is hidden and the speed is set to
            // 2.
            case PayResult.AllSuccess:
                AdsControl.Instance.HideBanner();
                GameControl.Instance.SetSpeed(2);
                break;

            case PayResult.SpeedSuccess:
                GameControl.Instance.SetSpeed(2);
                break;

            case PayResult.AdvertSuccess:
                AdsControl.Instance.HideBanner();
                break;
        }

        if (_call_back != null)
        {
            _call_back(type);
            // Clearing the callback after the call means each stored callback fires at most once.
            _call_back = null;
        }
    }

    #endregion
}
