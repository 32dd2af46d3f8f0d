/*
 * Byte-sized game modes with power-of-two values from one to sixteen, so each occupies its own
 * bit.
 */
using UnityEngine;
public enum GameMode : byte
{
	CaptureTheFlag = 1,
	Deathmatch = 2,
	GunBeast = 4,
	TeamDeathmatch = 8,
	ZombieInfection = 16
}
