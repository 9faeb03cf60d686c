/*
 * Colours a row of renderers as an ability bar: each segment is filled, marked as ready for the
 * next level, or left blank.
 */
using UnityEngine;

public class StaffAbilityBar : MonoBehaviour {

	public Renderer[]			abilityDisplay;

	public Material				fillMat;
	public Material				readyFillMat;
	public Material				blankMat;


	public void initBar(int currentAbility, int nextLvAbility)
	{
		initBar(currentAbility, nextLvAbility, true);
	}

	public void initBar(int currentAbility, int nextLvAbility, bool displayNextLv)
	{
		for(int i = 0; i < abilityDisplay.Length; ++i)
		{
			if(currentAbility > abilityDisplay.Length)
			{
				currentAbility = abilityDisplay.Length;
			}

			if(nextLvAbility > abilityDisplay.Length)
			{
				nextLvAbility = abilityDisplay.Length;
			}



			// Both values are clamped to the bar length first. Example with 5 segments, current 2
			// and next 4: segments 0 and 1 are filled, 2 and 3 are ready, and 4 is blank. With
			// displayNextLv false, 2 to 4 are all blank.
			if(i < currentAbility)
			{
				abilityDisplay[i].material = fillMat;
			}
			else if (i < nextLvAbility && displayNextLv)
			{
				abilityDisplay[i].material = readyFillMat;
			}
			else
			{
				abilityDisplay[i].material = blankMat;
			}
		}
	}
}
