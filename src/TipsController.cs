using System;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The tips the loading screen shows: one prefab for each tip (Resources "Game/Tips/", named after
/// its TipsEnum value), picked at random among the enabled ones. The FTUE can disable tips that
/// would tell about something the player has not seen yet; such locks last until a scene loads
/// that is not among the settings' scenes to ignore.
/// </summary>
public class TipsController : MonoBehaviour
{
	public enum TipsEnum
	{
		Generic = 0,
		Missions = 1,
		PowerUps = 2,
		Droids = 3,
		MemoryShards = 4,
		Lives = 5,
		Gems = 6,
		Album = 7,
		HeroicMemories = 8,
		Events = 9
	}

	[Serializable]
	public class TipData
	{
		public TipsEnum tip;
		public GameObject prefab;
		public bool enabled = true;
	}

	public List<TipData> tips = new List<TipData>();

	private bool initialized = false;

	/// <summary>
	/// Tips not set up in the inspector are read from the tips folder.
	/// </summary>
	public void InitComponent()
	{
		if (tips == null)
		{
			tips = new List<TipData>();
		}
		foreach (GameObject prefab in Resources.LoadAll<GameObject>(DordaTo.TIPS_PATH))
		{
			TipsEnum tip;
			if (prefab == null || !Enum.TryParse(prefab.name, true, out tip) || GetTipData(tip) != null)
			{
				continue;
			}
			TipData data = new TipData();
			data.tip = tip;
			data.prefab = prefab;
			tips.Add(data);
		}
		if (!initialized)
		{
			SceneManager.sceneLoaded += HandleOnSceneLoaded;
		}
		initialized = true;
	}

	private void OnDestroy()
	{
		SceneManager.sceneLoaded -= HandleOnSceneLoaded;
	}

	private void HandleOnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		Core.Json.TipsSettings settings = Singleton<DordaTo>.IsInstanceValid && Singleton<DordaTo>.Instance.configuration != null
			? Singleton<DordaTo>.Instance.configuration.settings.Tips : null;
		if (settings != null && settings.scenesToIgnoreReset != null && settings.scenesToIgnoreReset.Contains(scene.name))
		{
			return;
		}
		ResetTips();
	}

	/// <summary>
	/// Every tip can be shown again.
	/// </summary>
	public void ResetTips()
	{
		foreach (TipData data in tips)
		{
			if (data != null)
			{
				data.enabled = true;
			}
		}
	}

	/// <summary>
	/// A random enabled tip, or null when none can be shown.
	/// </summary>
	public GameObject GetValidTip()
	{
		if (!initialized)
		{
			InitComponent();
		}
		List<TipData> valid = tips.FindAll(t => t != null && t.enabled && t.prefab != null);
		if (valid.Count == 0)
		{
			return null;
		}
		return valid[UnityEngine.Random.Range(0, valid.Count)].prefab;
	}

	public void DisableTip(TipsEnum tip)
	{
		SetTipEnabled(tip, false);
	}

	private void SetTipEnabled(TipsEnum tip, bool enabled)
	{
		TipData data = GetTipData(tip);
		if (data != null)
		{
			data.enabled = enabled;
		}
	}

	private TipData GetTipData(TipsEnum tip)
	{
		return tips.Find(t => t != null && t.tip == tip);
	}
}
