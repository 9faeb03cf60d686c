/*
 * On Awake, clones the text template once for each number from fromNum to toNum inclusive. Each
 * clone gets the localized string for testName plus that number, placed at y = number × 3.
 */
using UnityEngine;

public class TestLocalization : MonoBehaviour {

	//for test only
	public int fromNum;
	public int toNum;

	public string testName;
	public string categoryName;
	public TextMesh tm_Text;

	public void Awake ()
	{

		init();
	}

	public void init ()
	{
		for (int i =fromNum; i<=toNum; i++)
		{
			TextMesh tm = (TextMesh)GameObject.Instantiate(tm_Text);
			tm.text = Language.Get((testName + i), categoryName);
			tm.gameObject.transform.localPosition = new Vector3(0, i*3, 0);
		}
	}

}
