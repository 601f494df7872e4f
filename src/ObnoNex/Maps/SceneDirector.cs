using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ElmeNex.Core.Utils;
using UnityEngine;

namespace ObnoNex.Maps
{
    /// <summary>
    /// The loader is required because actions only start once every actor has loaded.
    /// </summary>
    [RequireComponent(typeof(CinematicActorsLoader))]
	public class SceneDirector : MonoBehaviour
	{
        public List<SceneAction> sceneActions;
		public CinematicActorsLoader loader;

		private string sceneKey;

		/// <summary>
		/// Guards against starting the actions twice, since both OnEnable and the load event call
		/// TryExecuteActions.
		/// </summary>
		private bool executing = false;

		public enum ActionOptions
		{
			None,
			ActivateActor,
			DeactivateActor,
			SendTrigger,
			SendMessage,
			OpenLevelScreen,
			ActionCompleted,
			CameraLookAt,
            SetActive,
            CameraShake,
			SetBool,
			CameraDoPath
        }

		// El modelo de datos de una acción de escena
		[Serializable]
		public class SceneAction
		{
			/// <summary>
			/// Timeline is in seconds from the start of the run; each action waits on its own, so
			/// list order has no effect on timing.
			/// </summary>
			[Range(0, 30)]
			// El momento de ejecutarse la acción
			public float timeline;
			// referecia al tipo de acción a ejecutar
			public ActionOptions action;
			// El actor que ejecuta la acción (animator.SetTrigger)
			public CinematicActorAbstract actor;

			//para acciones que necesiten datos
			public string data;
			public string data2;

			//para acciones de cámara
			public CameraConfig cameraConfig;

			//para acciones de gameObject
			public GameObject gameObject;
		}

		[Serializable]
		public class CameraConfig
		{
			//Cámara que realizará las acciones
			public CameraLookAt camera;
			public CameraCinematicPath cameraCinematicPath;
			public CameraPathShake shake;

			//Zoom In
			public float zoom = 10;
			public float zoomInTime = 1;
			//Target para mirar
			public Transform target;
			//Tiempo que permanece mirando
			public float lookingTime = 2;
			//Zoom Out
			public float zoomOutTime = 1;

			// shake
			public float shakeTime = 0;
			public float shakeAmount = 0.7f;
			public int vibrato = 10;

			//Path map config
			public List<Transform> path;
			public float moveInTime = 1;
			public float waitingMoveTime = 2;
			public float moveBackTime = 1;
			public float lookAtSmoothTransitionTime = 2;
		}

		private void Awake()
		{
			if(loader == null)
			{
				loader = GetComponent<CinematicActorsLoader>();
			}
			// Subscribed in Awake so the event is caught even if loading ends before OnEnable.
			loader.OnAllActorsLoaded += HandleOnAllActorsLoaded;
		}

		void HandleOnAllActorsLoaded ()
		{
			TryExecuteActions();
		}

		protected void OnEnable()
		{
			TryExecuteActions();
		}

		/// <summary>
		/// Disabling cancels pending actions and clears the flag, so enabling again replays the
		/// whole scene from the start.
		/// </summary>
		protected void OnDisable()
		{
			this.StopAllCoroutines();
			executing = false;
		}
		
		private void OnDestroy()
		{
			if(loader != null)
			{
				loader.OnAllActorsLoaded -= HandleOnAllActorsLoaded;
			}
		}

        // <summary>
        // Ordena todas las acciones por el campo timeline. Ejecuta un método LINQ
        // </summary>
        [ContextMenu("SCENE DIRECTOR -> Sort by Timeline")]
        public void SortActions()
        {
            // Sorting only tidies the inspector list; it doesn't change when actions run.
            sceneActions = sceneActions.OrderBy(o => o.timeline).ToList();
        }

		public void AssignKey(string _key)
		{
			sceneKey = _key;
		}

        // <summary>
        // Inicia la corutina ExecuteAction para cada una de las acciones que contiene la lista.
        //
        // Esto podría ser un método Start, pero necesitamos asegurarnos que ocurra (la carga de los actores),
        // por tanto, en lugar de usar el ciclo de vida del MonoBehaviour, usamos al CinematicActorsLoader como
        // un controlador de carga de los mismos actores. Para futuros usos, positivo o negativo, lo dejo anotado
        // para el conocimiento del proyecto.
        // </summary>
		private void TryExecuteActions()
		{
			// Runs only after all actors have loaded and only if no run is already going; every
			// action starts at the same moment and waits out its own delay.
			if(this.loader.AllActorsLoaded && !executing)
			{
				executing = true;
				foreach(var action in sceneActions)
				{
					this.StartCoroutine(ExecuteAction(action));
				}
			}
		}

        // <summary>
        // Propiamente dicho SOLO ejecuta la noción de tiempo de la corutina, después de este tiempo determina
        // cual es el tipo de acción da acuerdo a su enámerador a realizar
        // </summary>
		protected IEnumerator ExecuteAction(SceneAction _action)
		{
			// Esperar a un momento determinado
			yield return new WaitForSeconds(_action.timeline);

			switch(_action.action)
			{
				case ActionOptions.ActivateActor:
					ActivateActor(_action.actor);
					break;
				case ActionOptions.DeactivateActor:
					DeactivateActor(_action.actor);
					break;
				case ActionOptions.SendTrigger:
					SendTrigger(_action.actor, _action.data);
					break;
				case ActionOptions.SetBool:
					SetBool(_action.actor, _action.data, _action.data2);
					break;
				case ActionOptions.SendMessage:
					ActorSendMessage(_action.actor, _action.data);
					break;
				case ActionOptions.OpenLevelScreen:
					// data must hold an integer level index, or int.Parse throws and this action
					// is lost.
					OpenLevelScreen(int.Parse(_action.data));
					break;
				case ActionOptions.ActionCompleted:
					CallToOnActionCompleted();
					break;
				case ActionOptions.CameraLookAt:
					CameraLookAt(_action.cameraConfig);
					break;
				case ActionOptions.SetActive:
					SetActive(_action.gameObject, _action.data);
					break;
				case ActionOptions.CameraShake:
					CameraShake(_action.cameraConfig);
					break;
				case ActionOptions.CameraDoPath:
					CameraDoPath(_action.cameraConfig);
					break;
			}
		}

        #region CINEMATIC ACTORS METHODS

        /// <summary>
        /// Método que ejecuta la acción actor.ActivateActor
        /// </summary>
        protected void ActivateActor(CinematicActorAbstract _actor)
		{
            if (_actor == null)
            {
                Debug.LogError("[SceneDirector] Selected actor is null. Scene: " + this.name);
                return;
            }
            _actor.ActivateActor();
		}

        /// <summary>
        /// Método que ejecuta la accion actor.DeactivateActor
        /// </summary>
		protected void DeactivateActor(CinematicActorAbstract _actor)
		{
            if (_actor == null)
            {
                Debug.LogError("[SceneDirector] Selected actor is null. Scene: " + this.name);
                return;
            }

            _actor.DeactivateActor();
		}
			
        /// <summary>
        /// Método que envía un trigger seteado al animator de un actor
        /// </summary>
        protected void SendTrigger(CinematicActorAbstract _actor, string _trigger)
		{
            if (_actor == null)
            {
                Debug.LogError("[SceneDirector] Selected actor is null. Scene: " + this.name);
                return;
            }

            if (_actor.GetAnimator() == null)
            {
                Debug.LogError("[SceneDirector] Selected animator is null. Scene: " + this.name);
                return;
            }

			_actor.SetTrigger(_trigger);
		}

        /// <summary>
        /// Método que cambia el valor de un animator.bool
        /// </summary>
        protected void SetBool(CinematicActorAbstract _actor, string _bool, string _value)
        {
            if (_actor == null)
            {
                Debug.LogError("[SceneDirector] Selected actor is null. Scene: " + this.name);
                return;
            }

            if (_actor.GetAnimator() == null)
            {
                Debug.LogError("[SceneDirector] Selected animator is null. Scene: " + this.name);
                return;
            }

            // data2 must read "true" or "false" in any case, or bool.Parse throws.
            _actor.SetBool(_bool, bool.Parse(_value));
        }


		/// <summary>
        /// En caso de no enviarse un valor directo de trigger, este método envía un mensaje manual al animator sin validación
		/// </summary>
		protected void ActorSendMessage(CinematicActorAbstract _actor, string _msg)
		{
            if (_actor == null)
            {
                Debug.LogError("[SceneDirector] Selected actor is null. Scene: " + this.name);
                return;
            }

			_actor.ActorSendMessage(_msg);
		}

        #endregion


        #region MISCELANEOUS METHODS

        /// <summary>
        /// Ejecuta la apertura de la ventana de una feature específica según su levelNumber
        /// </summary>
        protected void OpenLevelScreen(int levelIndex)
		{
			var button = Singleton<MapController>.Instance.pathDrawer.GetAbstractLevelButtonFromLevelIndex(levelIndex);

			// The level is unlocked before the path animation so the line is drawn up to it.
			button.IsUnlocked = true;

			Singleton<MapController>.Instance.pathDrawer.StartPathLineAnimation();
			button.OpenButtonLevelInfo();
		}

        /// <summary>
        /// Método que notifica que una acción está completada
        /// </summary>
        protected void CallToOnActionCompleted()
		{

            // Tells the map listener that the scene for this key is done; without a key assigned
            // through AssignKey, nothing matches the waiting action.
            CustomActionEnterMapListener.CallOnActionCompleted(sceneKey);
		}

        /// <summary>
        /// Método que configura la vista de la cámara, mirar a X Y hacer ZOOM
        /// </summary>
        /// <param name="_config">
        /// Objeto que contienes todas las referencias de target y valores del zoom para remarcarlos
        /// </param>
        protected void CameraLookAt(CameraConfig _config)
		{
			if(_config.camera == null)
			{
				// If nothing is set, the first matching camera in the scene is used, and the
				// config keeps that reference afterwards.
				Debug.LogError("[" + this.name + "] CameraLookAt Component not found. Finding it on scene");
				_config.camera = GameObject.FindObjectOfType<CameraLookAt>();
			}

            _config.camera.LookAt(_config.target, _config.zoom, _config.zoomInTime, _config.lookingTime, _config.zoomOutTime);
        }

        /// <summary>
        /// Método que sacude la cámara de acuerdo a las configuraciones recibidas
        /// </summary>
        /// <param name="_config">
        /// Objeto que contienes todas las referencias de la sacudida,
        /// cuanto sacudirá, cuánto durará y que tanta viveza se percibirá
        /// </param>
        protected void CameraShake(CameraConfig _config)
		{
			if(_config.shake == null)
			{
				Debug.LogError("[" + this.name + "] CameraPathShake Component not found. Finding it on scene");
				_config.shake = GameObject.FindObjectOfType<CameraPathShake>();
			}

			_config.shake.Shake(_config.shakeTime, _config.shakeAmount, _config.vibrato);
		}
		
        /// <summary>
        /// Mméodo que cambia las propiedades Active de un gameObject en específico
        /// </summary>
        protected void SetActive(GameObject _gameObject, string _value)
		{
			// Accepts "true" in any case, or "1"; anything else deactivates, and a null value
			// throws.
			_gameObject.SetActive(_value.ToLower() == "true" || _value == "1");
		}

        /// <summary>
        /// Método que inicia la acción de enviar a cámara a través del path de puntos deseados
        /// </summary>
		protected void CameraDoPath(CameraConfig _config)
		{
			if(_config.cameraCinematicPath == null)
			{
				Debug.LogError("[" + this.name + "] CameraCinematicPath Component not found. Finding it on scene");
				_config.cameraCinematicPath = GameObject.FindObjectOfType<CameraCinematicPath>();
			}

			_config.cameraCinematicPath.DoPath(_config);
		}

        #endregion 
    }
}
