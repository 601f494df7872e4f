/*
 * Drives the Gonk Droid's walk and electric charge from animation events. Walking sets a bool on
 * the animator and moves the character each frame toward walkDestination until it is within one
 * unit. It then clears the bool and reports a manual finish. Charging fires a trigger and spawns a
 * short-lived particle object placed under the shared effects pool.
 */
using ElmeNex.Core.Utils;
using System.Collections;
using UnityEngine;

//<summary>
// This component manages all the Gonk Droid animations...
//</summary>
public class GonkDroidAnimator : CharacterAnimator
{
    #region Inspector Variables

    public GameObject chargeParticlesPrefab;

    [Header("Electrify Animation")]
    public string chargeTrigger = "Electrify";

    [Header("Walk Animation")]
    public string walkTrigger = "Walk";
    public GameObject walkDestination;

    public float walkSpeed = 0.2f;

    #endregion

    protected override void InitCustomRenderer()
    {
        wasRendererInitializated = true;
    }

    #region Public Methods

    //<summary>
    // TRIGGER METHOD called by the animation event
    //</summary>
    [AnimatorMethod]
    public void TravelToDestination()
    {
        MyAnimator.SetBool(walkTrigger, true);
        StartCoroutine(WalkToTravel());
    }

    private IEnumerator WalkToTravel()
    {
        // Stops once within 1 world unit. Each frame steps walkSpeed * deltaTime along the
        // direction to the destination, added to the animator's position; for example 0.2 * 0.02 =
        // 0.004 units.
        while (Vector3.Distance(walkDestination.transform.position, characterTranform.position) > 1)
        {
            characterTranform.position = MyAnimator.transform.position +
                ((walkDestination.transform.position - characterTranform.position).normalized * walkSpeed * Time.deltaTime);
            yield return null;
        }

        MyAnimator.SetBool(walkTrigger, false);
        RaiseManualFinish();
    }

    //<summary>
    // TRIGGER METHOD called by the animation event
    //</summary>
    [AnimatorMethod]
    public void DoChargeAnim()
    {
        MyAnimator.SetTrigger(chargeTrigger);
        SpawnChargeParticles();
    }

    #endregion

    #region Private Methods

    private void SpawnChargeParticles()
    {
        if (chargeParticlesPrefab == null)
        {
            return;
        }
        // Without a prefab nothing is spawned; otherwise the instance is destroyed after 5 seconds
        // whatever it is doing.
        GameObject particle = Instantiate(chargeParticlesPrefab);
        particle.transform.position = characterTranform.position;
        particle.transform.SetParent(Singleton<Match3Manager>.Instance.fxPool);
        Destroy(particle, 5f);
    }

    #endregion
}
