/*
 * Marks a field as holding a virtual item of one type, and gathers the ids of that type from the
 * VirtualItemsDatabase resource.
 */
using UnityEngine;


    public class VirtualItemAttribute : PropertyAttribute
    {
        public VirtualItemsDatabase database;

        public VirtualItemData.VirtualItemTypes virtualItemType;
        public string[] virtualIds;

        public VirtualItemAttribute(VirtualItemData.VirtualItemTypes type)
        {
            VirtualItemsDatabase database = Resources.Load("VirtualItemsDatabase") as VirtualItemsDatabase;
            // If the resource fails to load, virtualIds stays null.
            if (database != null)
            {
                virtualIds = database.GetVirtualItemsIdsByType(type).ToArray();
            }
            
            virtualItemType = type;
        }
    }
