/*
 * Wraps a CallGDT component in a singleton so callers can show or hide a banner, query and show
 * the CP and JL ads, and receive results as AdsType values. Awake creates the component. Every
 * public method then calls into it inside a try block, and any exception is logged instead of
 * propagated. ShowInsert and ShowReward register a callback with the component through
 * SetCallback; when it fires, CallHandle translates the GDTType into an AdsType, passes it on and
 * unregisters it. When no ad is ready, these methods request a load and report AdsType.None at
 * once.
 */
using UnityEngine;

public class AdsControl : MonoBehaviour
{
    /// <summary>
    /// Set by whichever instance ran Awake last; it is null until then.
    /// </summary>
    public static AdsControl Instance;

    private CallGDT _gdt_instance = null;

    private void Awake()
    {
        Instance = this;
        try
        {
            // If this throws, _gdt_instance stays null, so each later call fails inside its try
            // block and is only logged. CanInsert and CanReward then return false, and ShowInsert
            // and ShowReward report AdsType.None.
            _gdt_instance = gameObject.AddComponent<CallGDT>();
        }
        catch (System.Exception ex)
        {
            Debug.LogError(ex.Message);
        }
    }

    public void ShowBanner(int width, int height, int pos)
    {
        try
        {
            _gdt_instance.ShowBanner();
        }
        catch (System.Exception ex)
        {
            Debug.LogError(ex.Message);
        }
    }

    public void ShowBanner()
    {
        try
        {
            _gdt_instance.ShowBanner();
        }
        catch (System.Exception ex)
        {
            Debug.LogError(ex.Message);
        }
    }

    public void HideBanner()
    {
        try
        {
            _gdt_instance.HideBanner();
        }
        catch (System.Exception ex)
        {
            Debug.LogError(ex.Message);
        }
    }

    public bool CanInsert()
    {
        try
        {
            // Returns readiness as it stood at the call. When nothing is loaded it also starts a
            // load, so polling this method both checks for the ad and requests it.
            bool isHave = _gdt_instance.IsHaveCP();
            if (!isHave)
            {
                _gdt_instance.LoadCP();
            }
            return isHave;
        }
        catch (System.Exception ex)
        {
            Debug.LogError(ex.Message);
        }
        return false;
    }

    public bool CanReward()
    {
        try
        {
            bool isHave = _gdt_instance.IsHaveJL();
            if (!isHave)
            {
                _gdt_instance.LoadJL();
            }
            return isHave;
        }
        catch (System.Exception ex)
        {
            Debug.LogError(ex.Message);
        }
        return false;
    }

    public void ShowInsert(AdsCallback callback)
    {
        try
        {
            // Registered before the readiness check so the component's result reaches the caller
            // through CallHandle, which clears the registration after one result.
            _gdt_instance.SetCallback((GDTType type) =>
            {
                CallHandle(callback, type);
            });
            if (_gdt_instance.IsHaveCP())
            {
                _gdt_instance.ShowCP();
                return;
            }
            // Nothing is ready, so a load is requested and control falls through to report
            // AdsType.None now. The caller has to try again later, because this call does not show
            // anything once the load finishes.
            _gdt_instance.LoadCP();
        }
        catch (System.Exception ex)
        {
            Debug.LogError(ex.Message);
        }
        DoCallback(callback, AdsType.None);
    }

    public void ShowReward(AdsCallback callback)
    {
        try
        {
            Debug.LogError(1111);
            // As in ShowInsert, the callback is registered first and is cleared by CallHandle
            // after one result.
            _gdt_instance.SetCallback((GDTType type) =>
            {
                CallHandle(callback, type);
            });
            if (_gdt_instance.IsHaveJL())
            {
                Debug.LogError(2222);
                _gdt_instance.ShowJL();
                return;
            }
            Debug.LogError(3333);
            _gdt_instance.LoadJL();
        }
        catch (System.Exception ex)
        {
            Debug.LogError(ex.Message);
        }
        DoCallback(callback, AdsType.None);
    }

    /// <summary>
    /// Maps each AdmobType member to the AdsType of the same name, and any other value to None.
    /// Unlike the GDTType overload, it does not clear the component's callback.
    /// </summary>
    private void CallHandle(AdsCallback callback, AdmobType type)
    {
        switch (type)
        {
            case AdmobType.Banner:
                DoCallback(callback, AdsType.Banner);
                break;
            case AdmobType.NativeBanner:
                DoCallback(callback, AdsType.NativeBanner);
                break;
            case AdmobType.Interstitial:
                DoCallback(callback, AdsType.Interstitial);
                break;
            case AdmobType.RewardedVideo:
                DoCallback(callback, AdsType.RewardedVideo);
                break;
            default:
                DoCallback(callback, AdsType.None);
                break;
        }
    }

    private void CallHandle(AdsCallback callback, GDTType type)
    {
        switch (type)
        {
            case GDTType.Banner:
                DoCallback(callback, AdsType.Banner);
                break;
            case GDTType.NativeBanner:
                DoCallback(callback, AdsType.NativeBanner);
                break;
            case GDTType.Interstitial:
                DoCallback(callback, AdsType.Interstitial);
                break;
            case GDTType.RewardedVideo:
                DoCallback(callback, AdsType.RewardedVideo);
                break;
            default:
                DoCallback(callback, AdsType.None);
                break;
        }
        // Clears the component's callback after one result is delivered, so a later event is not
        // reported to this caller.
        _gdt_instance.SetCallback(null);
    }

    /// <summary>
    /// Every result passes through here. A null callback is skipped, so callers may pass null to
    /// ignore the result.
    /// </summary>
    private void DoCallback(AdsCallback callback, AdsType type)
    {
        if (callback != null)
        {
            callback(type);
        }
    }
}
