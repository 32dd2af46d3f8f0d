/*
 * Byte flags for property scope; GameAndActor is three, Game and Actor combined.
 */
using UnityEngine;
using System;
namespace ExitGames.Client.Photon
{
	[Flags]
	public enum PropertyTypeFlag : byte
	{
		None = 0x00,
		Game = 0x01,
		Actor = 0x02,
		GameAndActor = 0x03
	}
}
