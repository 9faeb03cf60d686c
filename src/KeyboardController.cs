/*
 * Collects text for one MonoBehaviour at a time through a lazily created, persistent singleton.
 * startGettingInput stores the caller and the starting text and opens the native keyboard on
 * iPhone or Android. Update then reads input each frame, from Input.inputString in the editor or
 * web player and from the native keyboard on devices. It reports changes and the end of input to
 * the caller by SendMessage.
 */
using UnityEngine;

public class KeyboardController : MonoBehaviour
{
	private static KeyboardController _sharedInstance;
	private MonoBehaviour controllerDelegate;
	private string _text;
	/// <summary>
	/// Negative means no length limit.
	/// </summary>
	public int lengthMax = -1;
	private TouchScreenKeyboard iphoneKeyBoard;
	
	
	
	public static KeyboardController sharedInstance
	{
		get
		{
			// Created on first use on a new GameObject that is kept across scene loads.
			if( _sharedInstance == null )
			{
				GameObject go = new GameObject();
				_sharedInstance = go.AddComponent<KeyboardController>();
				DontDestroyOnLoad( go );
			}
			
			return _sharedInstance;
		}
	}
	
	
	public string text
	{
		get { return _text; }
	}
	
	public bool isGettingInput
	{
		get { return controllerDelegate != null; }
	}
	
	
	// need to send 2 messages:
	//  onKeyboardValueDidChange( KeyboardController sender ) whenever the _text value changes
	//  onKeyboardDidStop( KeyboardController sender ) immediately when we stop needing input
	public void startGettingInput( MonoBehaviour d, string text )
	{
		// A second caller replaces the first, which then gets no stop message.
		if( controllerDelegate != null )
		{
			Debug.Log( "Keyboard contoller is already getting input" );
		}
		
		_text = text;
		controllerDelegate = d;		
		
		if (controllerDelegate != null)
		{
			if( Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android )
			{
				iphoneKeyBoard = TouchScreenKeyboard.Open (_text );
			}
		}
	}
	
	
	public void stopGettingInput()
	{
		// The stop message is sent before the delegate is cleared, since delegateCallback does
		// nothing once it is null.
		delegateCallback( "onKeyboardDidStop" );
		controllerDelegate = null;		
	}
	
	public bool isOpeningKeyboard()
	{
		return iphoneKeyBoard != null && iphoneKeyBoard.active;
	}
	
	protected void Start()
	{
	}
	
	
	protected void Update()
	{
		if( controllerDelegate != null )
		{
			// are we in editor or web player mode?
			if( Application.isEditor || Application.isWebPlayer )
			{
				// are there any key events?
				if( Input.inputString.Length > 0 )
				{
					foreach (char c in Input.inputString)
					{
						if( c == '\b' ) // backspace
						{
							// delete last char
							if( _text.Length > 0 )
								_text = _text.Substring( 0, _text.Length - 1 );
						}
						else if( c == '\n' ) // enter
						{
							// we are done
							stopGettingInput();
						}
						else if( lengthMax < 0 || _text.Length < lengthMax ) // if length is unlimited or has not exceeded max limit
						{
							// Characters past lengthMax are dropped; with lengthMax 8 a ninth key
							// does nothing, but backspace still removes one.
							_text += c;
						}
					}
					
					// One change message covers every key read this frame; after Enter the
					// delegate is gone and it is not sent.
					delegateCallback( "onKeyboardValueDidChange" );
				}
			}
			else if( controllerDelegate != null )
			{
				if( Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android )
				{
					// Closing the native keyboard ends input.
					if( !iphoneKeyBoard.active  )
					{
						stopGettingInput();
					}
					else if( iphoneKeyBoard.text != null && !iphoneKeyBoard.text.Equals( _text ) )
					{
						if( lengthMax >= 0 && iphoneKeyBoard.text.Length > lengthMax )
						{
							// Over-long native text is cut back in the keyboard itself; e.g.
							// lengthMax 8 turns 10 characters into the first 8.
							iphoneKeyBoard.text = iphoneKeyBoard.text.Substring( 0, lengthMax );
						}
						
						_text = iphoneKeyBoard.text;
						delegateCallback( "onKeyboardValueDidChange" );
					}	
				}
				
			}
			
		}
	}
	
	
	void delegateCallback( string message )
	{
		if( controllerDelegate != null )
			controllerDelegate.SendMessage( message, this, SendMessageOptions.DontRequireReceiver );
	}
}
