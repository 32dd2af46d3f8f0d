/*
 * Four horizontal facings stored as bytes, in the order forward, right, backward, left, zero to
 * three.
 */
using UnityEngine;

public enum BlockDirection : byte {

	FORWARD = 0x00,
	RIGHT = 0x01,
	BACKWARD = 0x02,
	LEFT = 0x03,

}
