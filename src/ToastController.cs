/*
 * Queues short messages and shows them one at a time as a scaled 3D panel under displayToastTran.
 * Update builds a toast whenever the queue has items and nothing is showing. A coroutine removes
 * the head of the queue after displayTime seconds, which lets the next message show. One instance
 * persists across scene loads, and the static methods reach it through _Instance, which Awake must
 * have set first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ToastController : MonoBehaviour {
	
	public GameObject toastObject;
	public GameObject toastObjSlot;
	public GameObject toastTextSlot;
	
	public List<string> displayWords;
	public string currentDisplayWords;

	public Transform displayToastTran;

	private bool _isDisplaying;

	public float displayTime = 5.0f;
	public float wordWidth = 0.210f;

	private bool _canDisplay = true;
	private int wordWrap = 60;

	public static ToastController _Instance;

	public void Awake ()
	{
		// A second controller destroys itself before it can overwrite _Instance, so the first one
		// keeps its queue.
		if (FindObjectsOfType(typeof(ToastController)).Length > 1)
		{
			Debug.LogWarning("More than 1 Toast Controller");
			DestroyImmediate(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);


		_Instance = this;

		displayWords = new List<string>();
	}

	public void Start ()
	{
		DisplayToastMsg(true);
	}

	/**
	 * public method to call Toast Msg
	 */
	public static void ShowToast (string msg)
    {
        // On Android the message goes to EtceteraAndroid.showToast instead and never enters this
        // queue.
        if (Application.platform == RuntimePlatform.Android)
            EtceteraAndroid.showToast(msg, false);
        else 
            _Instance.showToast(msg);
    }
	
	public void showToast (string msg)
	{
        //check existing msg
        for (int i = 0; i < displayWords.Count; i++)
        {
            if (msg == displayWords[i])
            {
                return;
            }
        }

		displayWords.Add (msg);
	}
	
	public void createToast ()
	{
		toastObjSlot = (GameObject)GameObject.Instantiate(toastObject);
		toastObjSlot.transform.position = displayToastTran.position;

		TextMesh tm = toastObjSlot.GetComponentInChildren<TextMesh>();
		toastTextSlot = tm.gameObject;

		toastObjSlot.transform.parent = displayToastTran;
		// The text is reparented away from the panel, so destroying the panel would leave the text
		// behind; destoryToast removes both.
		tm.gameObject.transform.parent = displayToastTran;

		if (tm != null)
		{
			tm.text = LocalizedTextUtils.WordWrap(displayWords[0], wordWrap);
		}

		// Width is wordWidth per estimated character column, capped at wordWrap: a length that
		// rounds to 80 columns is clamped to 60, giving 0.21 × 60 = 12.6. Height is the prefab's y
		// scale times the wrapped line count.
		toastObjSlot.transform.localScale = new Vector3(wordWidth * ((int)Mathf.Round(displayWords[0].Length/LocalizedTextUtils.GetWordWrapSpacing()) > wordWrap? wordWrap : (int)Mathf.Round(displayWords[0].Length/LocalizedTextUtils.GetWordWrapSpacing())),
		                                                toastObjSlot.transform.localScale.y* LocalizedTextUtils.GetWordWrapLine(displayWords[0], wordWrap),
		                                                toastObjSlot.transform.localScale.z);


		_isDisplaying = true;

		// While toasts are hidden, a new one is created invisible but its timer still runs, so the
		// queue keeps draining.
		if (!_canDisplay)
		{
			DisplayToastMsg(false);
		}


		StartCoroutine("destoryToast", displayTime);
	}
	
	public IEnumerator destoryToast (float displayTime)
	{
		yield return new WaitForSeconds( displayTime);
		if (toastObjSlot != null)
		{
			DestroyImmediate(toastObjSlot);
		}
		if (toastTextSlot != null)
		{
			DestroyImmediate(toastTextSlot);
		}
		
		displayWords.RemoveAt(0);
		_isDisplaying = false;
	}
	
	public void Update ()
	{
		if (displayWords.Count > 0)
		{
			if (!_isDisplaying)
			{
				createToast();
			}
		}
	}

	public static void DisplayToastMsg(bool isDisplay)
	{
		//just make toastMsg invisible, but continue counting each toast
		_Instance._canDisplay = isDisplay;

		if (_Instance.toastObjSlot != null)
		{
			_Instance.toastObjSlot.SetActiveRecursively(isDisplay);
		}

		if (_Instance.toastTextSlot != null)
		{
			_Instance.toastTextSlot.SetActiveRecursively(isDisplay);
		}
	}
}
