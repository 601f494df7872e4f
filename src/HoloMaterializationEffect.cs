/*
 * Fades a hologram into a solid item as the camera gets closer. Start calls Materialize, and from
 * then on Update turns the camera-to-item distance into a 0–1 factor each frame. That factor
 * drives shader properties on the three renderers: alpha on the solid item, cutoff and wobble
 * amplitude on the hologram, and a multiplier on the outer glow. When hasInterferences is set, a
 * coroutine loop also plays short amplitude bursts on the hologram at random intervals.
 */
using System.Collections;
using UnityEngine;

public class HoloMaterializationEffect : MonoBehaviour
{
    public Camera mapCamera;

    public GameObject materializedItem;
    public GameObject holoItem;
    public GameObject holoOuterItem;

    public float threshold;

    public bool hasInterferences;

    private Renderer rendMaterializedItem;
    private Renderer rendHoloItem;
    private Renderer rendHoloOuterItem;

    private bool start;
    private bool finalized;

    private float timePassed;

    /// <summary>
    /// Progress of the current interference burst, from 0 up to 1; it is reset to 0 when the burst
    /// ends.
    /// </summary>
    private float interferenceTime;

    private void Awake()
    {
        if (materializedItem != null)
        {
            rendMaterializedItem = materializedItem.GetComponent<Renderer>();
        }

        if (holoItem != null)
        {
            rendHoloItem = holoItem.GetComponent<Renderer>();
        }


        if (holoOuterItem != null)
        {
            rendHoloOuterItem = holoOuterItem.GetComponent<Renderer>();
        }
    }

    private void OnDestroy()
    {
        // Stops the interference loop, which would otherwise keep running.
        StopAllCoroutines();
    }

    private void Start()
    {
        Materialize();

        if (hasInterferences)
        {
            StartCoroutine(WaitUntilNextInterference());
        }
    }

    private void Update()
    {
        if (start)
        {
            if (!finalized)
            {
                // At or below threshold the factor is 1 (fully solid), at threshold + 1 or more it
                // is 0 (pure hologram). For example, with threshold 5 and distance 5.4, the clamp
                // gives 0.4, so timePassed is 0.6, alpha 0.6, cutoff 0.66 and multiplier 0.168.
                timePassed = Mathf.Clamp(CheckDistance() - threshold, 0f, 1);
                timePassed = 1 - timePassed;

                rendMaterializedItem.material.SetFloat("_Alpha", Mathf.Lerp(0f, 1f, timePassed));
                rendHoloItem.material.SetFloat("_Cutoff", Mathf.Lerp(0f, 1.1f, timePassed));
                rendHoloOuterItem.material.SetFloat("_MMultiplier", Mathf.Lerp(0.42f, 0f, timePassed));

                // The hologram only wobbles while it is fully holographic; any amount of
                // materialization flattens it.
                if (timePassed != 0)
                {
                    rendHoloItem.material.SetFloat("_Amplitude", 0f);
                }
                else
                {
                    rendHoloItem.material.SetFloat("_Amplitude", 0.004f);
                }
            }
        }
    }

    #region Methods

    public void Materialize()
    {
        start = true;

        timePassed = 0;
    }

    public float CheckDistance()
    {
        float distance = Vector3.Distance(mapCamera.transform.position, materializedItem.transform.position);

        return distance;
    }

    /// <summary>
    /// Returns true once the distance is at least threshold, including exactly threshold, where the
    /// item is already fully solid.
    /// </summary>
    public bool ThresholdReached()
    {
        if (threshold <= CheckDistance())
        {
            return true;
        }

        return false;
    }

    #endregion

    #region Enumerators

    private IEnumerator WaitUntilNextInterference()
    {
        while (true)
        {
            // Waits a random 2 to 10 seconds between bursts.
            yield return new WaitForSeconds(Random.Range(2f, 10f));

            // Waits for the burst to finish before drawing the next delay, so bursts never
            // overlap.
            yield return StartCoroutine(Interference());
        }

    }

    private IEnumerator Interference()
    {
        while (true)
        {
            // At 15 units per second a burst lasts about a fifteenth of a second, ramping
            // amplitude from 0.004 toward 0.1.
            interferenceTime += Time.deltaTime * 15f;

            rendHoloItem.material.SetFloat("_Amplitude", Mathf.Lerp(0.004f, 0.1f, interferenceTime));

            if (interferenceTime >= 1) //end
            {
                interferenceTime = 0;

                rendHoloItem.material.SetFloat("_Amplitude", 0.004f);

                yield break;
            }

            yield return null;
        }
    }

    #endregion
}
