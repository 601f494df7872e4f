/*
 * Holds an inspector-editable list of chest transforms for the map.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapChestPositionController : MonoBehaviour
{
    public List<Transform> chestTransformsList = new List<Transform>();
}
