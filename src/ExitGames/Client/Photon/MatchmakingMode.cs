/*
 * Three byte-sized matchmaking strategies, fill room, serial and random, numbered zero to two.
 */
using UnityEngine;
using ExitGames.Client.Photon;

namespace ExitGames.Client.Photon
{
	public enum MatchmakingMode : byte
	{
		FillRoom,
		SerialMatching,
		RandomMatching
	}
}
