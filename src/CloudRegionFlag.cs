/*
 * Bit flags with one bit per region, so several regions combine with bitwise or.
 */
using UnityEngine;
using System;
[Flags]
public enum CloudRegionFlag
{
	eu = 1,
	us = 2,
	asia = 4,
	jp = 8,
	au = 16
}
