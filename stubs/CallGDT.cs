// Stand-in for the game's bridge to the Android ad SDK, which is not part of
// this tree. Loading makes an ad ready at once, showing an ad completes at once and calls back with
// its type, and the banner is an empty object that is shown and hidden (so the screen tells whether
// it is up). No ad is fetched or shown.
using UnityEngine;

public class CallGDT : MonoBehaviour
{
    private GDTCallback _callback = null;

    // 横幅广告
    public GameObject Banner;

    private bool _have_cp = false;
    private bool _have_jl = false;

    private void Awake()
    {
        Banner.SetActive(false);
    }

    public void SetCallback(GDTCallback cb)
    {
        _callback = cb;
    }

    public void ShowBanner()
    {
        Banner.SetActive(true);
    }

    public void HideBanner()
    {
        Banner.SetActive(false);
    }

    // 插屏
    public bool IsHaveCP()
    {
        return _have_cp;
    }

    public void LoadCP()
    {
        _have_cp = true;
    }

    public void ShowCP()
    {
        Show(ref _have_cp, GDTType.Interstitial);
    }

    // 激励视频
    public bool IsHaveJL()
    {
        return _have_jl;
    }

    public void LoadJL()
    {
        _have_jl = true;
    }

    public void ShowJL()
    {
        Show(ref _have_jl, GDTType.RewardedVideo);
    }

    // 广告播放完毕，回调广告类型
    private void Show(ref bool ready, GDTType type)
    {
        ready = false;
        if (_callback != null)
        {
            _callback(type);
        }
    }
}
