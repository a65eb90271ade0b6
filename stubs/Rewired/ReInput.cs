// Stand-in for the Rewired input plugin: ReInput, the entry point to the players and to the touches.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
	public static class ReInput
	{
		public static readonly PlayerHelper players = new PlayerHelper();
		public static readonly TouchHelper touch = new TouchHelper();

		public class PlayerHelper
		{
			private readonly Dictionary<int, Player> byId = new Dictionary<int, Player>();

			public Player GetPlayer(int playerId)
			{
				if (!byId.TryGetValue(playerId, out Player player))
				{
					player = new Player();
					byId[playerId] = player;
				}
				return player;
			}
		}

		/// <summary>The touches on the screen, which the launcher or a test sets.</summary>
		public class TouchHelper
		{
			public readonly List<Touch> touches = new List<Touch>();

			public int touchCount => touches.Count;

			public Touch GetTouch(int index)
			{
				return touches[index];
			}
		}
	}
}
