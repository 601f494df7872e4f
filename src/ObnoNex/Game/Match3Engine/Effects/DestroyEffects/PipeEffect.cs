using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The flow through a matched line of pipes: the effect runs from pipe to pipe (stepTime seconds
/// each) along the places they had when matched, then removes itself.
/// </summary>
public class PipeEffect : MonoBehaviour
{
    public float stepTime = 0.1f;

    private readonly List<Vector3> positions = new List<Vector3>();

    public void InitializeEffect(List<AbstractTile> pipesMatch)
    {
        positions.Clear();
        if (pipesMatch != null)
        {
            foreach (AbstractTile pipe in pipesMatch)
            {
                if (pipe != null)
                {
                    positions.Add(pipe.transform.position);
                }
            }
        }

        if (positions.Count == 0)
        {
            Destroy(gameObject);
            return;
        }

        transform.position = positions[0];
        StartCoroutine(Flow());
    }

    private IEnumerator Flow()
    {
        for (int i = 0; i < positions.Count; i++)
        {
            Vector3 from = transform.position;
            float time = 0f;
            while (time < stepTime)
            {
                time += Time.deltaTime;
                transform.position = Vector3.Lerp(from, positions[i], Mathf.Clamp01(time / stepTime));
                yield return null;
            }
            transform.position = positions[i];
        }

        Destroy(gameObject);
    }
}
