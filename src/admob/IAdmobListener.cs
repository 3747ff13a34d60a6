/*
 * Ad events come in as three strings: ad type, event name and parameters.
 */
using UnityEngine;

namespace admob
{
	// 用来处理native回调unity的event
	internal interface IAdmobListener
	{
		void onAdmobEvent(string adtype, string eventName, string paramString);
	}
}
