using System;
using UnityEngine;

//=================================================================
// Stores all the event arguments for a game input finger event
//=================================================================
public class InputFingerEventArgs : EventArgs
{
	public FingerEvent			fingerEvent;
		
	/// <summary>
	/// Stores the finger event as given, with no null check, so listeners must handle a null value.
	/// </summary>
	public InputFingerEventArgs( FingerEvent _fingerEvent ) {	
		fingerEvent = _fingerEvent;
    }
}
