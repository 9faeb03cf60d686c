/*
 * Runs a one-entry dialog: Open stores an Info and fills the dialog's title, description and
 * button text from it, and a click on the action button runs that Info's callback. Open reaches
 * the controller through a static instance that Awake sets, so Awake must have run before Open is
 * called.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Dialog content plus the parameterless callback run by the action button; the three-argument
/// constructor leaves the callback null.
/// </summary>
public class Info
{
	public delegate void EmptyDelegate ();
	
	public string title;
	public string info;
	public string name;
	
	public EmptyDelegate callAction;
	
	
	public Info(string title, string info, string name)
	{
		this.title = title;
		this.info = info;
		this.name = name;
	}
	
	public Info(string title, string info, string name, EmptyDelegate ed)
	{
		this.title = title;
		this.info = info;
		this.name = name;
		this.callAction = ed;
	}
}
public class DelegateController : MonoBehaviour 
{
	public GameObject root;
	public TextMesh tm_title;
	public TextMesh tm_desc;
	public TextMesh tm_btn;

	
	
	/// <summary>
	/// Static, so entries persist across scenes. The dialog always shows entry 0, and Open replaces
	/// any earlier entry.
	/// </summary>
	public static List<Info> infoList = new List<Info>();
	
	private static DelegateController _Instance;
	
	void Awake()
	{
		if(FindObjectsOfType(typeof(DelegateController )).Length > 1)
		{
			Debug.LogWarning("More than 1 DelegateController");
			DestroyImmediate(this.gameObject );
			return;
		}
		_Instance = this;
	}
	
	public static void Open(Info info)
	{
		Debug.Log("B");
		infoList.Clear();
		infoList.Add(info);
		Debug.Log("C");
		_Instance.openDialog(true);
		Debug.Log("E");
	}
	
	public void openDialog(bool b)
	{
		if(b)
		{
			Debug.Log("D");
			root.SetActiveRecursively (true );
			// The button label comes from name and the body text from info.
			tm_btn.text = infoList[0].name;
			tm_desc.text = infoList[0].info;
			tm_title.text = infoList[0].title;
		}
		else
		{
			
		}
	}
	
	public void clickedBtn(DelegateBtnType dbt)
	{
		switch(dbt)
		{
			case DelegateBtnType.Close:
			break;
			
			case DelegateBtnType.DelegateBtn:
			infoList[0].callAction();
			break;
		}
	}
}
