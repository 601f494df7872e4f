using UnityEngine;

public static class WindowManagerHelper
{
    /// <summary>
    /// Returns the first object named exactly name within gameObject's hierarchy, including
    /// gameObject itself and inactive children, or null.
    /// </summary>
    public static GameObject FindInHierarchy(GameObject gameObject, string name)
    {
        foreach (var child in gameObject.transform.GetComponentsInChildren<Transform>(true))
        {
            if (child.gameObject.name == name)
                return child.gameObject;
        }
        return null;
    }
}
