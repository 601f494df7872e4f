/*
 * Base for components that cache their GameObject's BaseBehaviour during Awake.
 */
using UnityEngine;

public abstract class AbstractBaseBehaviourHelper : MonoBehaviour {

	protected BaseBehaviour baseBehaviour;

	protected virtual void Awake () {
		// Overrides must call base.Awake(), or this field stays null.
		baseBehaviour = GetComponent<BaseBehaviour>();
	}

}
