/*
 * Component with empty Start and Update methods; it has no behaviour of its own.
 */
using UnityEngine;

public class DialogueLightSaberAnim : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
