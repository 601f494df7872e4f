/*
 * Looks up character definitions in the characters JSON by exact name. Mapping an action type to a
 * System.Type is delegated to the JSON object.
 */
using UnityEngine;
using System;
using JsonFx.Json;
using ElmeNex.Core.Utils;

namespace Core.Json
{
    public class Characters
    {
        private CharactersJson characterData;
        private StoreDeviceConfig appliedDeviceConfig;

        public Characters(CharactersJson _characterData)
        {
            characterData = _characterData;
        }

        /// <summary>
        /// Linear search returning the first entry whose name matches exactly, or null when none
        /// does.
        /// </summary>
        public CharacterInfo GetCharacterInfo(string name)
        {
            for (int i = 0; i < characterData.charactersInLevels.Count; i++)
            {
                if (characterData.charactersInLevels[i].name == name)
                {
                    return characterData.charactersInLevels[i];
                }
            }
            return null;
        }

        public System.Type GetCharacterType(string actionType)
        {
            return characterData.GetCharacterType(actionType);
        }
    }
}
