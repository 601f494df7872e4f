using System;
using UnityEngine;

//=================================================================
// Stores all the event arguments for a u/i input gesture
//=================================================================
public class UIInputEventArgs : EventArgs
{
	public GameObject sender;
	public GameObject target;
	public Vector2	dragDelta;
		
	/// <summary>
	/// Default parameters must be compile-time constants, so new Vector2() gives a zero drag offset
	/// of (0,0); target is null when omitted.
	/// </summary>
	public UIInputEventArgs( GameObject _sender, GameObject _target = null, Vector2 _dragDelta = new Vector2() ) {	
		sender 		= _sender;
		target 		= _target;
		dragDelta	= _dragDelta;
    }
}
