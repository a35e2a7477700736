// Stand-in of the Google Play Games plug-in: sign-in succeeds as a local player; achievements and scores are printed.
using System;

public static class GPGManager
{
	public static event Action<string> authenticationSucceededEvent;
	public static event Action<string> authenticationFailedEvent;
	public static event Action userSignedOutEvent;

	internal static void RaiseAuthenticationSucceeded(string playerId) { var e = authenticationSucceededEvent; if (e != null) e(playerId); }
}

public static class PlayGameServices
{
	public const string LocalPlayerId = "local_player";
	static bool signedIn;

	public static bool isSignedIn() { return signedIn; }

	/// <summary>
	/// Signs in at once and raises authenticationSucceededEvent before returning, whereas the Play
	/// Games plug-in reports the outcome later through GPGManager's events.
	/// </summary>
	public static void authenticate()
	{
		signedIn = true;
		Console.WriteLine("PlayGameServices: authenticate -> signed in as " + LocalPlayerId);
		GPGManager.RaiseAuthenticationSucceeded(LocalPlayerId);
	}

	public static void showAchievements() { Console.WriteLine("PlayGameServices: showAchievements"); }
	public static void showLeaderboards() { Console.WriteLine("PlayGameServices: showLeaderboards"); }

	public static void unlockAchievement(string achievementId, bool showsCompletionNotification = true)
	{
		Console.WriteLine("PlayGameServices: unlockAchievement " + achievementId);
	}

	public static void submitScore(string leaderboardId, long score)
	{
		Console.WriteLine("PlayGameServices: submitScore " + leaderboardId + " " + score);
	}
}
