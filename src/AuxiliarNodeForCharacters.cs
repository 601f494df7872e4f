/*
 * Marks a GameObject as a character entry or exit node.
 */
using UnityEngine;

public class AuxiliarNodeForCharacters : MonoBehaviour {
    public enum Edge
    {
        Entry,
        Exit
    }
    public Edge edge;
}
