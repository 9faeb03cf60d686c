/*
 * Persisted flags for the four once-per-life tips, set by TutorSystem.ShowGameTips.
 */
using UnityEngine;


public class TutorTipsSaveData {
	public bool isCookerTipsShown;
	public bool isDesignExpTipsShown;
	public bool isStaffUpgradeTipsShown;
	public bool isHireTipsShown;
}
