/*
 * Holds the TextMesh into which the info page writes each bar's value.
 */
using UnityEngine;

public class VIPInfoDisplay : MonoBehaviour {
	public TextMesh theDisplayValueText;
}
