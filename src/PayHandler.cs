/// <summary>
/// Backed by byte; member order defines the numeric values.
/// </summary>
public enum PayResult : byte
{
	AllSuccess,       //购买成功！
	AdvertSuccess,    //购买除无广告道具的所有物品成功！
	SpeedSuccess,     //购买成功！
	SeekSuccess,      //购买成功！
	CancelBuy,         //取消购买！
	NoRestore,    //无需恢复！
	BuyError    //购买失败！
}

/// <summary>
/// Backed by byte; All is 0 and the default.
/// </summary>
public enum PayType : byte
{
	All,      //所有
	Advert,
	Speed,
	Seek,
}

public delegate void PayCallback(PayResult type);
