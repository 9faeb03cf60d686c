/*
 * Notification kinds valued 1, 2 and 4, so they combine as bits.
 */
using UnityEngine;

public enum P31RemoteNotificationType
{
	None = 0,
    Badge = 1,
    Sound = 2,
    Alert = 4
}
