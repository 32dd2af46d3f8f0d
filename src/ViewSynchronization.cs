/*
 * View sync modes: off, reliable delta-compressed, unreliable, or unreliable on change.
 */
using UnityEngine;

public enum ViewSynchronization
{
	Off,
	ReliableDeltaCompressed,
	Unreliable,
	UnreliableOnChange
}
