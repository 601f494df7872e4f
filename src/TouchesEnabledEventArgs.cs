using System;

//=================================================================
// Stores all the event arguments for a touches enabled event
//=================================================================
public class TouchesEnabledEventArgs : EventArgs
{
	/// <summary>
	/// True switches touch handling on and false switches it off; listeners read this single flag.
	/// </summary>
	public bool	enabled;
		
	public TouchesEnabledEventArgs( bool _enabled ) {	
		enabled = _enabled;
    }
}
