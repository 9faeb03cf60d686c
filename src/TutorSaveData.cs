/// <summary>
/// Saved finished flag for one tutorial step, indexed by step number.
/// </summary>
public class TutorSaveData{
	public bool isFinished;
}
