/*
 * Spawns a copy of a configured GameObject when the action runs. It copies the source's world
 * position, scale and rotation and schedules the copy's destruction after timeToDestroy seconds.
 * The action finishes in the same call without waiting for the copy.
 */
using UnityEngine;
using ObnoNex.Game.Match3Engine.Tiles.StarWarsTiles;
using ElmeNex.Core.Utils;

namespace ObnoNex.Game.WorldRepresentation.Characters.Behaviours.BaseBehaviour.BaseBehaviourActors.SpecificAnimations
{
    public class SpawnGameObjectBaseBehaviourActor : AbstractBaseBehaviourActor
    {
        /// <summary>
        /// Template to clone; every spawned copy also takes this object's transform values.
        /// </summary>
        public GameObject gameObject;
        public float timeToDestroy;

        public override void DoAction()
        {
            base.DoAction();

            GameObject spawned = GameObject.Instantiate(gameObject);
            spawned.transform.position = gameObject.transform.position;
            spawned.transform.localScale = gameObject.transform.localScale;
            spawned.transform.rotation = gameObject.transform.rotation;

            // Destruction is deferred by timeToDestroy seconds. FinishAction below runs at once
            // and does not wait for it.
            GameObject.Destroy(spawned, timeToDestroy);
            FinishAction();
        }        
    }
}
