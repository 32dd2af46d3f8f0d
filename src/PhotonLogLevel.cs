/*
 * Log verbosity levels in rising order: errors only, informational, then full.
 */
using UnityEngine;

public enum PhotonLogLevel
{
	ErrorsOnly,
	Informational,
	Full
}
