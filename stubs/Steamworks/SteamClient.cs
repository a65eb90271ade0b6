// Stand-in for Steamworks.NET: the calls to the Steam client (user, achievements, Steam Input, overlay).
using System.Collections.Generic;

namespace Steamworks
{
	public static class SteamUser
	{
		public static CSteamID GetSteamID()
		{
			SteamManager.CheckInitialized();
			return new CSteamID { m_SteamID = SteamManager.steamId };
		}
	}

	public static class SteamUserStats
	{
		/// <summary>The names of the achievements unlocked by the signed-in user.</summary>
		public static readonly HashSet<string> achievements = new HashSet<string>();

		public static bool GetAchievement(string name, out bool achieved)
		{
			SteamManager.CheckInitialized();
			achieved = achievements.Contains(name);
			return true;
		}

		public static void SetAchievement(string name)
		{
			SteamManager.CheckInitialized();
			achievements.Add(name);
		}

		public static void StoreStats()
		{
			SteamManager.CheckInitialized();
			Callback<UserStatsStored_t>.Post(new UserStatsStored_t());
		}
	}

	public static class SteamInput
	{
		/// <summary>The pads that Steam Input sees, which a test plugs in; a pad's handle is its index plus one.</summary>
		public static readonly List<ESteamInputType> connectedControllers = new List<ESteamInputType>();

		public static bool Init(bool explicitlyCallRunFrame)
		{
			SteamManager.CheckInitialized();
			return true;
		}

		public static void EnableDeviceCallbacks()
		{
			SteamManager.CheckInitialized();
		}

		public static int GetConnectedControllers(InputHandle_t[] handlesOut)
		{
			SteamManager.CheckInitialized();
			int count = System.Math.Min(connectedControllers.Count, handlesOut.Length);
			for (int i = 0; i < count; i++)
			{
				handlesOut[i] = new InputHandle_t { m_InputHandle = (ulong)i + 1 };
			}
			return count;
		}

		public static ESteamInputType GetInputTypeForHandle(InputHandle_t inputHandle)
		{
			SteamManager.CheckInitialized();
			int index = (int)inputHandle.m_InputHandle - 1;
			return index >= 0 && index < connectedControllers.Count ? connectedControllers[index] : ESteamInputType.k_ESteamInputType_Unknown;
		}
	}

	public static class SteamFriends
	{
		/// <summary>Opens the overlay on the store page of the app: the overlay tells that it is active.</summary>
		public static void ActivateGameOverlayToStore(AppId_t appId, EOverlayToStoreFlag flag)
		{
			SteamManager.CheckInitialized();
			Callback<GameOverlayActivated_t>.Post(new GameOverlayActivated_t { m_bActive = 1 });
		}
	}
}
