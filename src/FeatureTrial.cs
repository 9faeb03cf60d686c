/*
 * Record of the remaining trial uses for one feature ID, with an empty constructor and one that
 * sets both fields.
 */
using UnityEngine;

public class FeatureTrial
{
	public string	featureID;
	
	public int		numTrialsLeft;
	
	public FeatureTrial()
	{
	}
	
	public FeatureTrial(string featureID, int numTrialsLeft)
	{
		this.featureID = featureID;
		this.numTrialsLeft = numTrialsLeft;
	}
}
