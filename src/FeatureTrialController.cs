/*
 * Singleton that tracks trial quotas per feature ID, reached through static methods. Quotas load
 * from a local versioned save or from a default resource. They are written back on startup and
 * after every trial that starts. Subclasses decide whether a feature's condition is met, and an
 * optional extra check can veto every trial. The static methods use Instance, so a controller's
 * Awake must have run first.
 */
using UnityEngine;

public abstract class FeatureTrialController : MonoBehaviour
{
	protected static FeatureTrialController Instance;
	
	public string							defaultResDataPath;
	public string							saveFileName;
	
	protected static SerializableDictionary<string, FeatureTrial> 
											FeatureTrials = new SerializableDictionary<string, FeatureTrial>();
	
	protected boolDelegeate					additionalTrialCheck;
	public delegate bool boolDelegeate();
	
	protected abstract bool checkMeetCondition(string featureID);
	
	public static event System.Action<FeatureTrial> OnTrialStarted;
	
	public static void Reset()
	{
		FeatureTrials = new SerializableDictionary<string, FeatureTrial>();
	}
	
	public void Awake()
	{
		// Any extra controller destroys itself, leaving the first one as Instance.
		if (FindObjectsOfType(typeof(FeatureTrialController)).Length > 1)
		{
			Debug.Log("More than 1 FeatureTrialController");
			DestroyImmediate(gameObject);
		}
		else
		{
			Instance = this;
			load();	
			// Saving right after loading writes the default data to disk when no save file
			// existed.
			save();
		}
	}
	
	private void save()
	{
		// serialize
		GameSerializer.SerializeObject<SerializableDictionary<string, FeatureTrial>>(
			FeatureTrials, CrossPlatformManager.DocumentRoot() + saveFileName, true);
	}
	
	private void load()
	{
		if (System.IO.File.Exists(CrossPlatformManager.DocumentRoot() + saveFileName))
		{
			// loads from local
			FeatureTrials = ServerSyncController.GetInstanceFromVersionedSave<
				SerializableDictionary<string, FeatureTrial>>(saveFileName);

			// In the case of file corruption. revert default. 
			if (FeatureTrials == null)
			{
				GameData.IsCriticalDataCorrupted = true;
				ServerSyncController.MarkVersionedSaveAsDirty(saveFileName);
				loadFromDefault();
			} 			
		}
		else
		{
			loadFromDefault();
		}
	}
	
	private void loadFromDefault()
	{
		FeatureTrials = GameSerializer.DeserializeObject2<SerializableDictionary<string, FeatureTrial>>(
			((TextAsset)Resources.Load(defaultResDataPath)).text);
	}
	
	public static void SetAdditionalTrialCheck(boolDelegeate dele)
	{
		Instance.additionalTrialCheck = dele;
	}
	
	// is used to automate trial period
	public static bool CheckAndStartTrial(string featureID)
	{
		if (Instance.additionalTrialCheck != null && !Instance.additionalTrialCheck())
		{
			return false;
		}
		
		// An unknown feature gives -1, which fails the > 0 test. With 2 trials left, a call that
		// meets the condition returns true and leaves 1.
		if (GetNumTrialsLeft(featureID) > 0 && Instance.checkMeetCondition(featureID))
		{
			ReduceTrialQuota(featureID);
			DispatchTrialEvent(featureID);
			Instance.save();
			return true;
		}

		return false;
	}

	// 0 = done, 1 based
	public static int GetNumTrialsLeft(string featureID)
	{
		// 0 means all trials are used and -1 means the feature is unknown.
		if (FeatureTrials.ContainsKey(featureID))
		{
			return FeatureTrials[featureID].numTrialsLeft;			
		}
		return -1;
	}
		
	private static void ReduceTrialQuota(string featureID)
	{
		if (FeatureTrials.ContainsKey(featureID))
		{
			// The count never drops below zero.
			if (FeatureTrials[featureID].numTrialsLeft > 0)
			{
				FeatureTrials[featureID].numTrialsLeft--;
			}
		}
		else
		{
			Debug.Log("Do not have the trial feature: " + featureID);
		}
	}
	
	private static void DispatchTrialEvent(string featureID)
	{
		if (FeatureTrials.ContainsKey(featureID))
		{
			Debug.Log("DispatchTrialEvent: " + featureID);
			if (OnTrialStarted != null)
			{
				OnTrialStarted(FeatureTrials[featureID]);
			}
		}
	}
}
