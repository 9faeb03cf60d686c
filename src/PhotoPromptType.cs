/*
 * Three photo source options numbered 0 to 2, the last combining both.
 */
using UnityEngine;

public enum PhotoPromptType
{
	Camera = 0,
	Album = 1,
	CameraAndAlbum = 2
}
