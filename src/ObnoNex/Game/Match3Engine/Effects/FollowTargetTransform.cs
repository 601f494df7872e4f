using UnityEngine;

public class FollowTargetTransform : MonoBehaviour
{
}
