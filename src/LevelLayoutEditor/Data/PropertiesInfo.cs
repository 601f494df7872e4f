/*
 * Holds a list of named properties and finds one by name with a linear search.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LevelLayoutEditor.Data
{
   [System.Serializable]
   public sealed class PropertiesInfo
   {

      public List<PropertyInfo> Properties;

      public PropertiesInfo()
      {
      }

      /// <summary>
      /// Returns the first property whose Name equals _name with ordinal string equality, so with
      /// duplicates the earliest wins; returns null when none match.
      /// </summary>
      public PropertyInfo GetByName(string _name)
      {
         foreach (PropertyInfo _pi in this.Properties)
         {
            if (_name == _pi.Name)
            {
               return _pi;
            }
         }

         return null;
      }
   }
}
