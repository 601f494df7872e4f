/*
 * Checks for a connection in two stages. Device reachability comes first, and carrier data can be
 * rejected. Then either a ping to ipAddress or a request to urlAddress is sent, chosen by
 * checkMode. Update polls the pending request each frame and reports true or false once through
 * OnInternetCheckerDone, then drops it. A request still unfinished waitingTime seconds after
 * StartChecking counts as a failure. Calling StartChecking again replaces any pending request and
 * restarts the timer.
 */
using UnityEngine;
using System;

public class InternetChecker : MonoBehaviour
{
	public delegate void OnInternetCheckerDoneDelegate (bool isInternet);

	public AddressCheckMode	checkMode;
	public bool				allowCarrierDataNetwork = true;
	public string			ipAddress				= "8.8.8.8";
	public string			urlAddress				= "http://www.google.com";
	[Range (1f, 20f)]
	public float			waitingTime				= 2;
	public bool				startCheckingOnStart	= true;

	public event			OnInternetCheckerDoneDelegate	OnInternetCheckerDone;

	Ping					ping;
	WWW						www;

	float					pingStartTime;

	public void Start ()
	{
		if (startCheckingOnStart)
		{
			StartChecking ();
		}
	}

	public void Update ()
	{
		if (checkMode == AddressCheckMode.USING_URL)
		{
			UpdateUrlMode ();
		} else
		{
			UpdateIpMode ();
		}
	}

	public void StartChecking ()
	{
		bool canCheck = false;
		switch (Application.internetReachability)
		{
			case NetworkReachability.ReachableViaLocalAreaNetwork: 
				canCheck = true;
				break;

			case NetworkReachability.ReachableViaCarrierDataNetwork: 
				canCheck = allowCarrierDataNetwork;
				break;

			// No network leaves canCheck false, so the result is reported as false at once and no
			// request is sent.
			case NetworkReachability.NotReachable: 
				break;
		}

		if (!canCheck)
		{		
			InternetIsNotAvailable ();
			return;
		}

		if (checkMode == AddressCheckMode.USING_URL)
		{
			StartUrlMode ();
		} else
		{
			StartIpMode ();
		}

		// The timeout is measured from here. With waitingTime 2 and a start at t=10, the request
		// is still awaited at t=11.5 and reported as failed at t=12.
		pingStartTime = Time.time;
	}

	void InternetIsNotAvailable ()
	{
		if (OnInternetCheckerDone != null)
		{
			OnInternetCheckerDone (false);
		}
	}

	void InternetAvailable ()
	{
		if (OnInternetCheckerDone != null)
		{
			OnInternetCheckerDone (true);
		}
	}

	void StartIpMode ()
	{
		ping = new Ping (ipAddress);
	}

	void StartUrlMode ()
	{
		www = new WWW (urlAddress);
	}

	void UpdateIpMode ()
	{
		if (ping != null)
		{
			Debug.Log ("UpdateIpMode");

			// The request is kept only while it is still within the waiting time. Every other
			// branch reports a result and clears it, so it reports only once.
			bool delete = true;

			// A finished ping counts as success only when its time is not negative.
			if (ping.isDone)
			{
				Debug.Log ("UpdateIpMode isDone");
				if (ping.time >= 0)
					InternetAvailable ();
				else
					InternetIsNotAvailable ();
			} else if (Time.time - pingStartTime < waitingTime)
			{
				delete = false;
			} else
			{
				Debug.Log ("UpdateIpMode not available");
				InternetIsNotAvailable ();
			}

			if (delete)
			{
				ping = null;
			}
		}
	}

	void UpdateUrlMode ()
	{
		if (www != null)
		{
			bool delete = true;

			if (www.isDone)
			{
				// A finished request counts as a connection only when it carries no error text.
				if (string.IsNullOrEmpty (www.error))
					InternetAvailable ();
				else
					InternetIsNotAvailable ();
			} else if (Time.time - pingStartTime < waitingTime)
			{
				delete = false;
			} else
			{
				InternetIsNotAvailable ();
			}

			if (delete)
			{
				www = null;
			}
		}
	}
}
