/*
 * Holds one WWW download together with its completion and progress callbacks, a flag for whether
 * it fetches a manifest, and timers and last progress for tracking elapsed time between checks.
 */
using UnityEngine;
using System.Security.Cryptography;
using System;

public class GWWW{
	public Action<string>	DoneCallback;
	public Action<string,float>	ProgressCallback;
	public WWW				Download;
	public bool				IsManifest;
	public float			timer;
	public float 			oldTimer;
	public float			oldProgress;
	

	public float totalTimer;

	 
	
	public GWWW(WWW download,Action<string> doneCallback,Action<string,float>progressCallback,bool isManifest){
		 
		Download=download;
		DoneCallback=doneCallback;
		ProgressCallback=progressCallback;
		IsManifest=isManifest;
		timer=0;
		oldProgress = 0;
		totalTimer = 0f;
	}

}
