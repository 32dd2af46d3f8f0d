/*
 * Connection lifecycle states from disconnected through connecting, connected and disconnecting,
 * plus application initialization.
 */
using UnityEngine;
public enum ConnectionState
{
	Disconnected,
	Connecting,
	Connected,
	Disconnecting,
	InitializingApplication
}
