/*
 * Holds the TextMesh in which a challenge tutorial dialog shows its message.
 */
using UnityEngine;

public class ChallengeTutorialDialogInfo : MonoBehaviour {

	public TextMesh tutorialMsg;

}
