/*
 * Bundles, as one Unity-serialized entry, a goal count with the UI objects used to show progress
 * toward that goal.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace ObnoNex.UI
{
	[System.Serializable]
	public class CollectTypeConfig
	{
		public int goalNum;
		public CounterTweener scoreLabel;
		public GameObject progressBarGameObject;
		public Image progressBarImage;
		public GameObject achieveScoreCounter;
		public GameObject goalFramePrefab;
		public List<Transform> goalFrameAnchors;
	}
}
