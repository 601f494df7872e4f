using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The list of tile colours. A colour is its index in colors; index 0 is "no colour" (a goal or
/// spawn rule with colour 0 accepts any colour). Loaded from Resources "Colors Asset/Colors".
/// </summary>
public class ColorsAsset : ScriptableObject
{
    public List<string> colors = new List<string>();

    /// <summary>
    /// Empty string for an index outside the list.
    /// </summary>
    public string GetName(int index)
    {
        if (index < 0 || index >= colors.Count)
        {
            return string.Empty;
        }

        return colors[index];
    }

    /// <summary>
    /// Index of the colour with that name (case-insensitive), or -1 when there is none.
    /// </summary>
    public int GetIndex(string colorName)
    {
        for (int i = 0; i < colors.Count; i++)
        {
            if (string.Equals(colors[i], colorName, System.StringComparison.OrdinalIgnoreCase))
            {
                return i;
            }
        }

        return -1;
    }
}
