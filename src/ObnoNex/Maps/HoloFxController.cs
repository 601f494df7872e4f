/*
 * Animates one float shader property on every material of the listed renderers, moving between
 * named states. Awake applies the first state flagged as initial. PlayAppearEffect blends to
 * states[1] and can spawn a particle under this object; PlayDisappearEffect blends to states[0].
 * Each play call stops running coroutines first, so only one blend drives the property at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ObnoNex.Maps
{
	public class HoloFxController : MonoBehaviour
	{
		public Renderer[] myRenderers;
		public FxState[] states;
		public GameObject appearParticlePrefab;
		public Vector3 particleOffset;
		public bool playAppearParticle = true;

		private void Reset()
		{
			if(myRenderers == null || myRenderers.Length == 0)
			{
				myRenderers = GetComponentsInChildren<Renderer>();
			}

			if(states == null || states.Length == 0)
			{
				// Defaults: hidden at _Offset_Y -10 as the initial state, visible at -5, each
				// blending over one second.
				states = new FxState[2];
				states[0] = new FxState("NoVisible", "_Offset_Y", -10f, 1f, true);
				states[1] = new FxState("Visible", "_Offset_Y", -5f, 1f, false);
			}
		}

		private void Awake()
		{
			// Only the first state flagged initial is applied; with none flagged, the materials
			// keep their authored values.
			foreach(var s in states) {
				if(s.initialState)
				{
					SetParameters(s);
					break;
				}
			}
		}

        public void PlayAppearEffect(Action _postAction = null)
		{
            this.StopAllCoroutines();
			this.StartCoroutine(BlendFx(states[1], _postAction));

			if(playAppearParticle)
			{
				if(appearParticlePrefab == null)
				{
					Debug.LogError("[HoloFxController] appearParticlePrefab NO DEFINIDO en " + gameObject.name + ". SI LEES ESTO, NO TE PREOCUPES, PERO LLAMA A TOMÁS. ÉL SABRÁ.");
					return;
				}

				// Parented to this transform, so the particle follows the object at particleOffset
				// in local space.
				var go = Instantiate(appearParticlePrefab, transform);
				go.transform.localPosition = particleOffset;
			}
		}
		
		public void PlayDisappearEffect(Action _postAction = null)
		{
			this.StopAllCoroutines();
			this.StartCoroutine(BlendFx(states[0], _postAction));
		}

		public IEnumerator BlendFx(FxState _newState, Action _postAction = null)
		{
			// The start value is read from the first renderer alone and then applied to all of
			// them.
			float cachedParameter1Value = myRenderers[0].material.GetFloat(_newState.parameterName1);
           
            float timer = 0;
			while(timer <= _newState.blendTime)
            {
                foreach(var r in myRenderers) {
				    foreach(var m in r.materials) {
					    // Linear blend: going from -10 to -5 over 1 second, t is 0.5 at 0.5 s and
					    // the value is -7.5.
					    m.SetFloat(_newState.parameterName1, Mathf.Lerp(cachedParameter1Value, _newState.parameterValue1, timer / _newState.blendTime));
                    }
				}

                timer += Time.deltaTime;
	            yield return null;
            }

            // Sets the exact target value, since the last frame of the loop can stop short of t =
            // 1.
            SetParameters(_newState);
            if(_postAction != null) _postAction();
        }
		
		public void SetParameters(FxState state)
		{
			foreach(var r in myRenderers) {
				foreach(var m in r.materials) {
					m.SetFloat(state.parameterName1, state.parameterValue1);
				}
			}
		}

		[Serializable]
		public class FxState
		{
			public string name;

			public string parameterName1;
			public float parameterValue1;
			public float blendTime;
			public bool initialState;

			public FxState(
				string _name,
				string _parameterName1,
				float _parameterValue1,
				float _blendTime,
				bool _initialState)
			{
				name = _name;
				parameterName1 = _parameterName1;
				parameterValue1 = _parameterValue1;
				blendTime = _blendTime;
				initialState = _initialState;
			}
		}
	}
}
