using System.Collections;
using UnityEngine;

/// <summary>
/// Finishes cage panels that lost their last life: it travels to the panel (its graphic, if any,
/// moves there) and, after destroyDelay seconds, destroys the panel.
/// </summary>
public class CageDestroyer : MonoBehaviour
{
    public GameObject destroyerGraphic;
    public float travelTime = 0.3f;
    public float destroyDelay = 0.2f;

    public void DoDestroy(CagePanel panel)
    {
        if (panel != null)
        {
            StartCoroutine(DestroyPanel(panel.transform, () => { if (panel != null) panel.DestroyCagePanel(); }));
        }
    }

    private IEnumerator DestroyPanel(Transform target, System.Action onArrived)
    {
        GameObject graphic = null;
        if (destroyerGraphic != null && target != null)
        {
            graphic = Instantiate(destroyerGraphic, transform.position, Quaternion.identity);
            Vector3 start = graphic.transform.position;
            float time = 0f;
            while (time < travelTime && target != null && graphic != null)
            {
                time += Time.deltaTime;
                graphic.transform.position = Vector3.Lerp(start, target.position, Mathf.Clamp01(time / travelTime));
                yield return null;
            }
        }

        yield return new WaitForSeconds(destroyDelay);
        onArrived();

        if (graphic != null)
        {
            Destroy(graphic);
        }
    }
}
