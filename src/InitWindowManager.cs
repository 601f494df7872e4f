/*
 * On Start, it opens the window manager at the chosen first window and limits debugger logging to
 * errors.
 */
using UnityEngine;
using ElmeNex.Core.Utils;
using DebugTools;

public class InitWindowManager : MonoBehaviour
{
	public WindowId initWindow;
	
	void Start ()
	{
		Singleton<WindowManager>.Instance.Init(initWindow);
		Debugger.LogLevel = LogLevel.Error;
	}
}
