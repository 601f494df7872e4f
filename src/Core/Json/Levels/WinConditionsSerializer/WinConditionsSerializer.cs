/*
 * Win-condition display data: WinConditionData holds text, a title, an icon and parallel per-item
 * arrays. AbstractWinConditionSerializer is the base each condition type implements to deserialize
 * itself, produce that data and update a MultipleWinConditions.
 */
using System;
using Core.Json.Levels.CharactersSerializer;
using JsonFx.Json;
using UnityEngine;
using Core.Json.Levels.WinConditionsSerializer;

namespace Core.Json.Levels.WinConditionsSerializer
{
	public class WinConditionData
	{
		// WIN CONDITION
		public string text; 

		// OBJECTIVE
		public string title;
		public string icon;
		public int[] quantity;
		public Sprite[] thumbnails;
		public int[] color;
		public bool[] hasColor;
		public bool showQuantity;

		public WinConditionData()
		{
			this.text = string.Empty;
			this.title = string.Empty;
			this.icon = string.Empty;
			this.quantity = new int[1];
			this.thumbnails = new Sprite[1];
			this.color = new int[1];
			this.hasColor = new bool[1];
		}

		/// <summary>
		/// Sizes all four arrays to length, so index i of quantity, thumbnails, color and hasColor
		/// describes the same item; the default constructor uses length 1.
		/// </summary>
		public WinConditionData(int length) : this()
		{
			this.quantity = new int[length];
			this.thumbnails = new Sprite[length];
			this.hasColor = new bool[length];
			this.color = new int[length];
		}
	}

	[Serializable]
	public abstract class AbstractWinConditionSerializer : ICloneable
	{
		public AbstractWinConditionSerializer(){}

		public virtual object Clone()
		{
			return MemberwiseClone();
		}

		public abstract WinConditionData GetData();

		public abstract AbstractWinConditionSerializer Deserialize(object winConditionSerializer, object thumbnailsPath);

		public abstract void UpdateWinCondition(MultipleWinConditions multipleWinCondition, object thumbnailsPath);
	}

}
