using UnityEngine;

/// <summary>
/// City achievements, one a city in the order of csText's city texts and csCity's tables.
/// </summary>
public class csAchievement
{
	public enum Type {
		CITY_NAGOYA = 0, Tokyo, Athens, Roma, Istanbul, Rio, Sydney, Beijing, Ayutthaya, NewYork,
		Cairo, Vegas, Easter, London, Barcelona, PhnomPenh, TajMahal, Paris, Moscow, La
	};

	// Cities whose celebration is already queued, so one is never celebrated twice.
	private static long queued = 0;

	/// <summary>
	/// Reports the achievement and, for a city not yet open, queues its card for the main thread;
	/// csCity.OnEvent opens it there and calls back here through setOpen.
	/// </summary>
	public static void Open(Type type) {
		int nCity = (int)type;

		Social.ReportProgress(type.ToString(), 100.0, null);
		if (csCity.isOpened(nCity) || (queued & (1L << nCity)) != 0 || csGame.theGame == null)
			return;
		queued |= 1L << nCity;
		csGame.theGame.RunOnUIThread(() => csGame.theGame.StartCoroutine(csCity.OnEvent(csText.Type.CITY_SEOUL + nCity)));
	}
}
