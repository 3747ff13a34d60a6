/// <summary>
/// Callback signature taking an ad format, and the format enum, where None is 0 and the others run
/// 1 to 4.
/// </summary>
public delegate void GDTCallback(GDTType type);

public enum GDTType
{
	None = 0,
	Banner,
	Interstitial,
	RewardedVideo,
	NativeBanner,
}
