/*
 * Holds UI references and placement for one map choice entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapDefinition : MonoBehaviour {

	public Image mapRed, mapBlue;

	public Text info;

	public Image splitter;

	public int placement;

	[HideInInspector]
	public int id;
}
