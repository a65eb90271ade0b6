// Stand-in for Steamworks.NET's SteamManager: no Steam client runs here, so no user is signed in unless a test signs one in.
using System;
using Steamworks;

public static class SteamManager
{
	public static bool Initialized { get; private set; }

	internal static ulong steamId;

	/// <summary>Signs a Steam user in, with no achievement yet (for tests; the game never calls it).</summary>
	public static void SignInForTest(ulong userSteamId)
	{
		steamId = userSteamId;
		SteamUserStats.achievements.Clear();
		Initialized = true;
	}

	public static void SignOutForTest()
	{
		Initialized = false;
	}

	// Steamworks throws on a call to the client while it is not initialized.
	internal static void CheckInitialized()
	{
		if (!Initialized)
		{
			throw new InvalidOperationException("Steamworks is not initialized.");
		}
	}
}
