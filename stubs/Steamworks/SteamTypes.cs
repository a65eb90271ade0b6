// Stand-in for Steamworks.NET: callbacks, the callback structs, ids and enums.
using System.Collections.Generic;

namespace Steamworks
{
	/// <summary>A handler of the callbacks of type T that the Steam client posts.</summary>
	public class Callback<T>
	{
		public delegate void DispatchDelegate(T param);

		private static readonly List<Callback<T>> created = new List<Callback<T>>();
		private readonly DispatchDelegate func;

		private Callback(DispatchDelegate func)
		{
			this.func = func;
		}

		public static Callback<T> Create(DispatchDelegate func)
		{
			Callback<T> callback = new Callback<T>(func);
			created.Add(callback);
			return callback;
		}

		/// <summary>Runs every handler created for T, as the Steam client does when it posts a callback (a test may post one).</summary>
		public static void Post(T param)
		{
			foreach (Callback<T> callback in created.ToArray())
			{
				callback.func(param);
			}
		}
	}

	public struct UserStatsReceived_t
	{
	}

	public struct UserStatsStored_t
	{
	}

	public struct UserAchievementStored_t
	{
	}

	public struct GameOverlayActivated_t
	{
		public byte m_bActive;
	}

	public struct SteamInputDeviceConnected_t
	{
	}

	public struct SteamInputDeviceDisconnected_t
	{
	}

	public struct SteamInputConfigurationLoaded_t
	{
	}

	public struct AppId_t
	{
		public uint m_AppId;
	}

	public struct CSteamID
	{
		public ulong m_SteamID;
	}

	public struct InputHandle_t
	{
		public ulong m_InputHandle;
	}

	public enum ESteamInputType
	{
		k_ESteamInputType_Unknown,
		k_ESteamInputType_PS3Controller,
		k_ESteamInputType_PS4Controller,
		k_ESteamInputType_PS5Controller,
		k_ESteamInputType_SwitchJoyConPair,
		k_ESteamInputType_SwitchJoyConSingle,
		k_ESteamInputType_SwitchProController
	}

	public enum EOverlayToStoreFlag
	{
		k_EOverlayToStoreFlag_None
	}
}
