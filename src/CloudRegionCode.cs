/*
 * Region codes with explicit numbers that are not sequential: au is five and none is four.
 */
using UnityEngine;
public enum CloudRegionCode
{
	eu,
	us,
	asia,
	jp,
	au = 5,
	none = 4
}
