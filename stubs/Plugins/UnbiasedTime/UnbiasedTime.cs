// Stand-in for the Unbiased Time plug-in: a clock the device owner can't move. Here it is the system
// clock plus an offset the host (player, tests) may set; EnableCheating records the switch the game flips.
using System;
using UnityEngine;

public class UnbiasedTime : MonoBehaviour
{
	private static UnbiasedTime instance;

	/// <summary>
	/// Added to the system time by Now(): the host moves the game's clock with it. Zero by default.
	/// </summary>
	public TimeSpan timeOffset = TimeSpan.Zero;

	/// <summary>
	/// True once the game allows the device clock to be used as is (cheating enabled).
	/// </summary>
	public bool IsCheatingEnabled { get; private set; }

	public static UnbiasedTime Instance
	{
		get
		{
			if (instance == null)
			{
				var holder = new GameObject("UnbiasedTimeSingleton");
				instance = holder.AddComponent<UnbiasedTime>();
				DontDestroyOnLoad(holder);
			}
			return instance;
		}
	}

	public DateTime Now()
	{
		return DateTime.Now + timeOffset;
	}

	public void EnableCheating(bool enable)
	{
		IsCheatingEnabled = enable;
	}
}
