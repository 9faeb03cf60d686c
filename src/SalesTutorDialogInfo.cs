/*
 * Holds the sales-tutor dialog's texts, icon renderer, button and the entry it shows, all filled
 * by TutorSystem.
 */
using UnityEngine;

public class SalesTutorDialogInfo : MonoBehaviour {

	public TextMesh titleText;
	public TextMesh descText;
	public TextMesh btnText;

	public SalesTutorData currentSalesTutorData;

	public Renderer displayIconRen;

	public GameObject button;
}
