using System;
using UnityEngine;

//=================================================================
// Stores all the event arguments for a game input gesture
//=================================================================
public class InputEventArgs : EventArgs
{
	/// <summary>
	/// Public and mutable, so any listener can read or replace the gesture after the event is
	/// raised.
	/// </summary>
	public Gesture				gesture;
		
	public InputEventArgs( Gesture _gesture ) {	
		gesture = _gesture;
    }
}
