/*
 * Holds the virtual item configuration as a ScriptableObject. It offers lookups by enum id, string
 * id or type, and exports its id and type name lists through ClassFileGenerator.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class VirtualItemConfig
{
    public string id;
    public VirtualItemData.VirtualItemIds virtualPaymentId;
    public VirtualItemData.VirtualItemTypes type;
    public Sprite uiSprite;
    public string uiSpriteName;
    public string itemNameLocalizationKey;
    public string itemNamePluralLocalizationKey;
    public VirtualItemParamValue[] extraParams;

    /// <summary>
    /// Returns the value of the first entry whose param matches. It returns null when there are no
    /// extra params or no entry matches.
    /// </summary>
    public string GetExtraValue(string param)
    {
        if (extraParams == null)
            return null;
        
        for (int i = 0; i < extraParams.Length; i++)
        {
            if (extraParams[i].param == param)
                return extraParams[i].value;
        }

        return null;
    }
}

[Serializable]
public class VirtualItemParamValue
{
    public string param;
    public string value;
}

    public class VirtualItemsDatabase : ScriptableObject
    {
        public string[] virtualItemIds;
        public string[] virtualItemTypes;
        public VirtualItemConfig[] virtualItemsConfig;

        private const string ENUM_NAME_VIRTUAL_ITEM_IDS = "VirtualItemIds";
        private const string ENUM_NAME_VIRTUAL_ITEM_TYPES = "VirtualItemTypes";

        public void SaveAsEnumFileClass(string path, string className)
        {
            // Names and value arrays are matched by position, so these two lists must stay in the
            // same order.
            string[] enumNames = new string[]{
                ENUM_NAME_VIRTUAL_ITEM_IDS, ENUM_NAME_VIRTUAL_ITEM_TYPES};
            
            List<string[]> enumsValues = new List<string[]>();
            enumsValues.Add(virtualItemIds);
            enumsValues.Add(virtualItemTypes);
            
            ClassFileGenerator.GenerateEnumFileClass(path, className, enumNames, enumsValues, className);
        }

        /// <summary>
        /// A linear search that returns the first config with this enum id, or null if none
        /// matches.
        /// </summary>
        public VirtualItemConfig GetVirtualItemConfigByVirtualItemId(VirtualItemData.VirtualItemIds virtualPaymentId) 
        {
            for(int i = 0; i < virtualItemsConfig.Length; i++) 
            {
                VirtualItemConfig item = virtualItemsConfig[i];
                if(item.virtualPaymentId == virtualPaymentId)
                    return item;
            }

            return null;
        }

        /// <summary>
        /// Compares against the string id field, not the enum id. It returns the first match or
        /// null.
        /// </summary>
        public VirtualItemConfig GetVirtualItemConfigById(string id) 
        {
            for(int i = 0; i < virtualItemsConfig.Length; i++) 
            {
                VirtualItemConfig item = virtualItemsConfig[i];
                if(item.id == id)
                    return item;
            }
            
            return null;
        }

        /// <summary>
        /// Collects the enum names of virtualPaymentId, not the string id, for configs of the given
        /// type. Duplicates are skipped and the order of first appearance is kept. For example, two
        /// POWERUP configs both set to PU_SAW give just "PU_SAW".
        /// </summary>
        public List<string> GetVirtualItemsIdsByType(VirtualItemData.VirtualItemTypes type)
        {
            List<string> InappsForType = new List<string>();
            
            for (int i = 0; i < virtualItemsConfig.Length; i++)
            {
                VirtualItemConfig item = virtualItemsConfig[i];

                string idName = item.virtualPaymentId.ToString();
                if (item.type == type && !InappsForType.Contains(idName))
                    InappsForType.Add(idName);
            }

            return InappsForType;
        }
    }
