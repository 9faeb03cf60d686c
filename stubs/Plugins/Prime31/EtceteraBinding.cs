// Stands in for the Prime31 Etcetera plug-in's iOS binding (EtceteraBinding): there is no photo album,
// so the saved image is written to the log.
using UnityEngine;

public static class EtceteraBinding
{
	public static void saveImageToPhotoAlbum(string filePath)
	{
		Debug.Log("EtceteraBinding: image saved to photo album: " + filePath);
	}
}
