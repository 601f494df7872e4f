/*
 * Root of a character. InitComponent runs once and finds or creates the animator and actions
 * children, then initializes both. A CharacterTemplate overload first turns the template into a
 * model prefab name and a JSON action list. On destroy, the component stops its coroutines and
 * tears both controllers down. DoWhenAnimatorState runs a callback once the animator reaches a
 * named state.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

public class Character : MonoBehaviour {
	
	public string animatorPrefabName;
	public string characterName = string.Empty;
    public string removeMe_Json;

    private bool inited = false;

	protected CharacterAnimator animController;
	protected CharacterActions actionsController;

	public CharacterAnimator Animator
	{
		get
		{
			if(animController == null)
			{
				animController = GetComponentInChildren<CharacterAnimator> ();
			}
			return animController;
		}
	}

	public CharacterActions Actions
	{
		get
		{
			if(actionsController == null)
			{
                actionsController = GetComponentInChildren<CharacterActions> ();
			}
			return actionsController;
		}
	}

	/// <summary>
	/// SerializeContent is called on the template before its actionsSerialized is read and written
	/// out as JSON.
	/// </summary>
	public void InitComponent(CharacterTemplate template) {
		template.SerializeContent ();
		string animatorPrefabName = template.model;
		string jsonActions = JsonWriter.Serialize (template.actionsSerialized);

		InitComponent (animatorPrefabName, jsonActions);
	}

	public void InitComponent(string _animatorPrefabName, string _actionsJson)
	{
		// Later calls do nothing, even with different arguments.
		if(!inited)
		{
			inited = true;
			animController = GetComponentInChildren<CharacterAnimator>();
			// With no prefab name and no existing animator child, neither controller is set up.
			if(!string.IsNullOrEmpty(_animatorPrefabName) || animController != null)
			{
				if(animController == null)
				{
                    animController = Instantiate<CharacterAnimator>(Resources.Load<CharacterAnimator>(_animatorPrefabName));
                    animController.name = (string.IsNullOrEmpty(animatorPrefabName) ? gameObject.name : animatorPrefabName) + "_Animator";
                    animController.transform.parent = transform;
					animController.transform.localPosition = Vector3.zero;
					animController.transform.localRotation = Quaternion.identity;
				}
				actionsController = GetComponentInChildren<CharacterActions>();
				if(!string.IsNullOrEmpty(_actionsJson) || actionsController != null)
				{
					// Actions JSON is loaded only into a newly created controller; an actions
					// child that already exists keeps its own setup.
					if(actionsController == null)
					{
						GameObject go = new GameObject(animatorPrefabName + "_Actions");
						go.transform.parent = transform;
						go.transform.localPosition = Vector3.zero;
						actionsController = go.AddComponent<CharacterActions>();
						actionsController.Deserialize(_actionsJson);
					}

					// Actions are initialized before the animator.
					if(actionsController != null)
					{
						actionsController.InitController(this);
					}
				}

				if(animController != null)
				{
					animController.InitController(this);
                }
			}
		}
    }

	void OnDestroy()
	{		
		StopAllCoroutines ();
		if (animController != null) 
		{
			animController.DestroyController ();
		}

		if (actionsController != null) 
		{
			actionsController.DestroyController ();
		}
	}

	public void ForceDestruction()
	{
		Destroy (gameObject);
	}

	public void DoWhenAnimatorState(string _animatorState, Action _action)
	{
		StartCoroutine (WaitForAnimatorState (_animatorState, _action));
	}

	protected IEnumerator WaitForAnimatorState(string _animatorState, Action _action)
	{
		// Polls every frame until the current state on layer 0 has the given name.
		// StopAllCoroutines in OnDestroy ends the wait without invoking the action.
		yield return new WaitUntil (()=>Animator.MyAnimator.GetCurrentAnimatorStateInfo(0).IsName (_animatorState));
		if(_action != null)
		{
			_action.Invoke ();
		}
	}
}
