/*
 * Byte-sized event receiver groups: Others zero, All one, MasterClient two.
 */
using UnityEngine;
namespace ExitGames.Client.Photon
{
	public enum ReceiverGroup : byte
	{
		Others,
		All,
		MasterClient
	}
}
