using UnityEngine;

/// <summary>
/// The terms page: its "Accept" and "Decline" buttons answer the callback set before the level
/// loads, once.
/// </summary>
public class csSimpleTextView2 : csMobileHelper
{
	public delegate void OnResult(bool bAccept);

	private static OnResult cbResult;

	public static void setCallBack(OnResult cb)
	{
		cbResult = cb;
	}

	public override void OnClick(csButton button)
	{
		if (button.name != "Accept" && button.name != "Decline")
			return;
		OnResult cb = cbResult;
		cbResult = null;
		if (cb != null)
			cb(button.name == "Accept");
	}
}
