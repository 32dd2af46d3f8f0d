/*
 * Byte-sized room join modes numbered zero to three, from Default to RejoinOnly.
 */
using UnityEngine;
namespace ExitGames.Client.Photon
{
	public enum JoinMode : byte
	{
		Default,
		CreateIfNotExists,
		JoinOrRejoin,
		RejoinOnly
	}
}
