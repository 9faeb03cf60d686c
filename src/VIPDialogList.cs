/*
 * Deserialized list entry that names one VIP by the key used in VIPDatas.
 */
using UnityEngine;

public class VIPDialogList {
	public string vipID;
}
