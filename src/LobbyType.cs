/*
 * Byte lobby kinds whose values skip one: Default zero, SqlLobby two, AsyncRandomLobby three.
 */
using UnityEngine;
public enum LobbyType : byte
{
	Default,
	SqlLobby = 2,
	AsyncRandomLobby = 3
}
