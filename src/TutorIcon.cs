/*
 * Shows a pulsing tutorial icon, with optional wrapped text, while its step is unfinished in
 * TutorSystem. Once the step is finished it hides the icon, text box and blocking background.
 * Start records the original scale and then decides visibility. While the step is open, a check
 * once a second reruns that decision after the step completes.
 */
using UnityEngine;

public class TutorIcon : MonoBehaviour {

	public int step;
	public TextMesh tutorText;
	public GameObject tutorTextBox;
	public GameObject blockBg;

	public int wordWrapLeght;

	private Vector3 _OrgScale;
	
	private float scaleRatio = 1.2f;
	private float scaleTime = 0.5f;
	private iTween.LoopType loopType = iTween.LoopType.pingPong;
	private iTween.EaseType easeType = iTween.EaseType.linear;

	void Start ()
	{
		_OrgScale = gameObject.transform.localScale;

		activeTutorMsg();
	}

	public void activeTutorMsg()
	{
		if (!TutorSystem.CheckTutorFinish(step))
		{
			gameObject.SetActiveRecursively(true);
			scaleIcon();

			if (tutorText != null &&  tutorTextBox != null)
			{
				tutorTextBox.SetActiveRecursively(true);
				tutorText.text = LocalizedTextUtils.WordWrap(TutorSystem.GetTutorSentencese(step), wordWrapLeght);
			}
		
			// Polling starts after one second and repeats every second; it is cancelled in
			// checkingTutorAcitve once the step is done.
			InvokeRepeating("checkingTutorAcitve", 1f, 1f);
		}
		else
		{
			gameObject.SetActiveRecursively(false);

			if (tutorTextBox != null)
			{
				tutorTextBox.SetActiveRecursively(false);
			}
			
			if (blockBg != null)
			{
				blockBg.SetActiveRecursively(false);
			}
		}
	}
	
	private void checkingTutorAcitve ()
	{
		if (TutorSystem.CheckTutorFinish(step))
		{
			CancelInvoke("checkingTutorAcitve");
			activeTutorMsg();
		}
	}

	public void scaleIcon() 
	{		
		// Loops between the scale saved in Start and 1.2 times it, ping-ponging over 0.5 seconds
		// each way.
		iTween.ScaleTo(gameObject, iTween.Hash("x", _OrgScale.x * scaleRatio, "y", _OrgScale.y * scaleRatio, "time", scaleTime, "looptype", loopType, "easetype", easeType));
	}
}
