using UnityEngine;

/// <summary>
/// Jitters the transform around its local position for as long as shake stays above zero.
/// </summary>
public class CameraShake : MonoBehaviour
{
    // Transform of the camera to shake. Grabs the gameObject's transform
    // if null.
    public Transform camTransform;
    // How long the object should shake for.
    public float shake;
    public float shakeAmount = 0.7f;
    public float decreaseFactor = 1.0f;

    Vector3 originalPos;

    void Awake()
    {
        if (camTransform == null)
        {
            camTransform = GetComponent(typeof(Transform)) as Transform;
        }
    }

    void OnEnable()
    {
        // The rest position is taken on enable, so moving the object while disabled changes where
        // it shakes around.
        originalPos = camTransform.localPosition;
    }

    void OnDisable()
    {
        // Restores the rest position if disabled mid-shake.
        camTransform.localPosition = originalPos;
    }

    void Update()
    {
        if (shake > 0)
        {
            camTransform.localPosition = originalPos + Random.insideUnitSphere * shakeAmount;

            // shake counts down in seconds scaled by decreaseFactor; e.g. shake 1 with factor 2
            // lasts half a second.
            shake -= Time.deltaTime * decreaseFactor;
        }
        else
        {
            // Clamped so a negative leftover cannot delay the next shake.
            shake = 0f;
            camTransform.localPosition = originalPos;
        }
    }
}
