/*
 * Three ownership options, Fixed, Takeover and Request, numbered zero to two.
 */
using UnityEngine;

public enum OwnershipOption
{
	Fixed,
	Takeover,
	Request
}
