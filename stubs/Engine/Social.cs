// Stand-in of Unity's Social API as off a phone: a local user that signs in at once; achievements are only recorded.
using System;

namespace UnityEngine
{
	public class LocalUser
	{
		public bool authenticated { get; internal set; }
		public string userName => "Player " + SystemInfo.deviceUniqueIdentifier.Substring(0, 4);
		public void Authenticate(Action<bool> callback) { authenticated = true; callback?.Invoke(true); }
	}

	public static class Social
	{
		public static LocalUser localUser { get; } = new LocalUser();

		// Recorded in EngineHost.ReportedAchievements for a signed-in user; the callback gets whether it was.
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (localUser.authenticated) lock (EngineHost.ReportedAchievements) EngineHost.ReportedAchievements.Add(achievementID + " " + progress);
			callback?.Invoke(localUser.authenticated);
		}
		public static void ShowAchievementsUI() { }
	}
}
