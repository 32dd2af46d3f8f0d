/*
 * Copies this component's water level onto the active Map at start.
 */
using UnityEngine;
using Mivalix.Maps;

public class MapInformation : MonoBehaviour
{
    public int waterLevel = 4;

	protected void Start () {
        Map.instance.waterLevel = waterLevel;
	}
}
