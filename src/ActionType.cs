/*
 * Two firing actions, SemiAuto at zero and PumpAction at one.
 */
using UnityEngine;
public enum ActionType
{
	SemiAuto,
	PumpAction
}
