/*
 * Copies the current player's name into the text mesh every frame.
 */
using UnityEngine;

public class nameTesting : MonoBehaviour {

	public TextMesh tm_name;


	void Update () 
	{
		tm_name.text = GameData.CurrentPlayerData.playerName; 
	}
}
