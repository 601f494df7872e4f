/*
 * Reads a holo-layer goal: whether every layer must be filled, a target count, and a thumbnail
 * sprite name that falls back to a default when absent or empty. The sprite is resolved in
 * Deserialize from either a Resources path prefix or an array of sprites, and it is kept in a
 * private field. GetData exposes the count and sprite in slot 0. UpdateWinCondition copies the
 * three values onto a new WinIlluminablesOn component, so Deserialize or Clone must run first for
 * the sprite to be set.
 */
using Core.Json.Levels.WinConditionsSerializer;
using ObnoNex.Utils;
using System;
using UnityEngine;
using WinConditionData = Core.Json.Levels.WinConditionsSerializer.WinConditionData;

namespace Core.Json.Levels.WinConditionsSerializer
{
    [Serializable]
    public class WinIlluminableSerializer : AbstractWinConditionSerializer, ICloneable
    {
        public bool hasToFillAll;
        public int targetIlluminations;
        public string thumbnailName;

        /// <summary>
        /// The sprite is only set by Deserialize or Clone; it stays null on a freshly constructed
        /// instance.
        /// </summary>
        private Sprite thumbnail;

        public WinIlluminableSerializer()
        {
            targetIlluminations = 0;
        }

        public override WinConditionData GetData()
        {
            // The parameterless WinConditionData constructor must give at least one slot, since
            // slot 0 of quantity and thumbnails is written.
            WinConditionData data = new WinConditionData();
            data.quantity[0] = targetIlluminations;
            data.title = "win_cond_title_illuminable";
            data.text = "Clear all of the holo-layers";
            data.icon = "Illuminable";
            data.thumbnails[0] = thumbnail;
            return data;
        }

        public override AbstractWinConditionSerializer Deserialize(object winConditionSerializer, object thumbnailsPath)
        {
            // Both values are unboxed directly. A missing key throws, and so does a boxed value of
            // another type, such as a long where int is expected.
            hasToFillAll = (bool)(winConditionSerializer as System.Collections.Generic.Dictionary<string, object>)["hasToFillAll"];
            targetIlluminations = (int)(winConditionSerializer as System.Collections.Generic.Dictionary<string, object>)["targetIlluminations"];
            thumbnailName = StarWarsUtils.TryGetValue<string>((System.Collections.Generic.Dictionary<string, object>)winConditionSerializer, "thumbnailName", "Illuminables/illuminable_layer_02.png");
            // An explicit null or empty name gets the same default path as a missing key.
            if (string.IsNullOrEmpty(thumbnailName))
            {
                thumbnailName = "Illuminables/illuminable_layer_02.png";
            }
            // A string thumbnailsPath is used as a prefix: "Levels/" + thumbnailName becomes the
            // Resources path. A Sprite[] is searched by name, and the last match wins. Any other
            // type leaves the thumbnail as it was.
            if (thumbnailsPath is string)
                thumbnail = Resources.Load<Sprite>((thumbnailsPath as string) + thumbnailName);
            else if (thumbnailsPath is Sprite[])
            {
                foreach (Sprite sprite in thumbnailsPath as Sprite[])
                    if (sprite.name == thumbnailName)
                        thumbnail = sprite;
            }
            
            return this;
        }

        public override void UpdateWinCondition(MultipleWinConditions multipleWinCondition, object thumbnailsPath)
        {
            GameObject winIlluminablesGo = new GameObject("WinIlluminablesOn");
            winIlluminablesGo.transform.SetParent(multipleWinCondition.transform);
            WinIlluminablesOn winIlluminables = winIlluminablesGo.AddComponent<WinIlluminablesOn>();
            winIlluminables.hasToFillAll = hasToFillAll;
            winIlluminables.targetIlluminations = targetIlluminations;
            winIlluminables.thumbnail = thumbnail;
            multipleWinCondition.winConditionsList.Add(winIlluminables);
        }

        public override object Clone()
        {
            // The clone shares the already loaded sprite reference, so it needs no second load.
            return new WinIlluminableSerializer
            {
                hasToFillAll = hasToFillAll,
                targetIlluminations = targetIlluminations,
                thumbnail = thumbnail,
                thumbnailName = thumbnailName
            };
        }
    }
}
