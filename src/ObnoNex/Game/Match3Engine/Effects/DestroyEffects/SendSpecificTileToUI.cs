using UnityEngine;

public class SendSpecificTileToUI : MonoBehaviour
{
}
