using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One side of the versus goal frame: its portrait images (turn on and off) and the objects shown
/// while it has the turn or not.
/// </summary>
[Serializable]
public class VersusPlayerConfig
{
	public Image portraitOn;
	public Image portraitOff;
	public GameObject gameObjectOn;
	public GameObject gameObjectOff;
}
