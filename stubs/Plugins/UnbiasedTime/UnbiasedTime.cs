// Stand-in for the Unbiased Time plug-in: a clock the device owner can't move. Here it runs with the engine's
// simulated time from the date the engine's clock started (the system date then, or the clock's reading when the
// game last quit if that is later: simulated time runs ahead of the system's, and a device's clock never goes back),
// plus an offset the host (player, tests) may set; EnableCheating records the switch the game flips.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public class UnbiasedTime : MonoBehaviour
{
	private static UnbiasedTime instance;

	/// <summary>
	/// Added to the clock by Now(): the host moves the game's clock with it. Zero by default.
	/// </summary>
	public TimeSpan timeOffset = TimeSpan.Zero;

	/// <summary>
	/// True once the game allows the device clock to be used as is (cheating enabled).
	/// </summary>
	public bool IsCheatingEnabled { get; private set; }

	// The clock's date when the engine's clock was at 0.
	private DateTime start;

	public static UnbiasedTime Instance
	{
		get
		{
			if (instance == null)
			{
				var holder = new GameObject("UnbiasedTimeSingleton");
				instance = holder.AddComponent<UnbiasedTime>();
				DateTime from = DateTime.Now;
				if (File.Exists(SavedPath))
				{
					DateTime saved = new DateTime(long.Parse(File.ReadAllText(SavedPath), CultureInfo.InvariantCulture));
					if (saved > from)
						from = saved;
				}
				instance.start = from - TimeSpan.FromSeconds(Time.realtimeSinceStartup);
				DontDestroyOnLoad(holder);
			}
			return instance;
		}
	}

	// The clock's last reading, beside the game's saved data.
	private static string SavedPath
	{
		get { return Path.Combine(Application.persistentDataPath, "UnbiasedTime.txt"); }
	}

	public DateTime Now()
	{
		return start + TimeSpan.FromSeconds(Time.realtimeSinceStartup) + timeOffset;
	}

	public void EnableCheating(bool enable)
	{
		IsCheatingEnabled = enable;
	}

	private void OnApplicationQuit()
	{
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(SavedPath, Now().Ticks.ToString(CultureInfo.InvariantCulture));
	}
}
