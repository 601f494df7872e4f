/*
 * Base for reward UI items: MoveItemToDestination does nothing unless overridden, and DestroyThis
 * destroys the game object after a delay in seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using ObnoNex.Maps;
using ElmeNex.Core.Utils;

public class RewardUIController : MonoBehaviour
{
    public virtual void MoveItemToDestination() {  }

    protected IEnumerator DestroyThis(float destroyTime)
    {
        yield return new WaitForSeconds(destroyTime);
        Destroy(gameObject);
    }
}
