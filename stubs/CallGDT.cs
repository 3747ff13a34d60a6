// Stand-in for the game's bridge to the Tencent GDT (广点通) Android ad SDK, which is not part of
// this tree. Loading makes an ad ready at once, showing an ad completes at once and calls back with
// its type, and the banner only keeps a flag. No ad is fetched or shown.
using UnityEngine;

public class CallGDT : MonoBehaviour
{
    private GDTCallback _callback = null;

    private bool _banner = false;
    private bool _have_cp = false;
    private bool _have_jl = false;

    public void SetCallback(GDTCallback cb)
    {
        _callback = cb;
    }

    public void ShowBanner()
    {
        _banner = true;
    }

    public void HideBanner()
    {
        _banner = false;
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
