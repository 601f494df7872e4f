/*
 * Once, in Awake, compares the device level from QualityConfig against minDeviceLevelAvailable
 * and, by the chosen DisableBehaviour, deactivates or destroys this GameObject, disables or
 * destroys listed components, or sends a message. AccomplishCondition decides: by default it holds
 * on devices at or above the minimum, and enableOnDevices inverts that to devices strictly below
 * it. For example, with the minimum at Low (20), a VeryLow (10) device fails the default check, so
 * DeActivateGameObject hides the object, while enableOnDevices keeps it active.
 */
using UnityEngine;


namespace Core.Performance.Scalability{
	public class DisableOnDevices : MonoBehaviour {

        [Space(5)]
		public DisableBehaviour behaviour;
		public Behaviour[] componentsToDisable;
		public string message;
		
		[Header("This flag enables the current object on lower devices than the specified (inverts logic)")]
		public bool enableOnDevices;
		
        //Legacy leave for now, dont uses it
        [Space(10)]
        [Header("Legacy flags. Dont use it for now on")]
        [Header("Also deletes this object")]
        public bool delete;
		
		public QualityConfig.DeviceLevel minDeviceLevelAvailable = QualityConfig.DeviceLevel.Low;
		
		public enum DisableBehaviour{
			None,
			DeActivateGameObject,
			DestroyGameObject,
			DisableComponents,
			DestroyComponents,
			SendAutoMessage
		}
		
		
		void Awake(){
			if (behaviour == DisableBehaviour.None)
			{
				// Legacy Behaviour support
				
				Debug.LogWarning("DisableOnDevices in [" + gameObject.name + "] still using DisableBehaviour.None. Configure with one of the others ");
				// Legacy path: sets the active state by the condition and, when delete is set and
				// the condition fails, also destroys the object.
				gameObject.SetActive(AccomplishCondition());
				if(delete && !AccomplishCondition()){
					Destroy(this.gameObject);
				}
				
			}else if(behaviour == DisableBehaviour.DeActivateGameObject){
				gameObject.SetActive(AccomplishCondition());
			}else if(behaviour == DisableBehaviour.DestroyGameObject){
				if(!AccomplishCondition()){
					Destroy(gameObject);
				}
			}else if(behaviour == DisableBehaviour.DisableComponents){
				
				foreach(Component comp in componentsToDisable){
					if(!AccomplishCondition() && comp != null){
						// Each entry is cast to Behaviour and disabled only when the condition
						// fails; null entries are skipped.
						Behaviour b = (Behaviour) comp;
						b.enabled = false;
					}
				}
			}else if(behaviour == DisableBehaviour.DestroyComponents){
				foreach(Component comp in componentsToDisable){
					if(!AccomplishCondition() && comp != null){
						Destroy(comp);
					}
				}
			}else if(behaviour == DisableBehaviour.SendAutoMessage){
				if(AccomplishCondition()){
					// The message is sent through SendMessage to this GameObject only when the
					// condition holds; otherwise it is just logged.
					SendMessage(message);
				}else{
					Debug.Log("[DisableOnDevices] NOT SENT MESSAGE " + message);
				}
			}
		}
		
		bool AccomplishCondition(){
			if(!enableOnDevices){
				return QualityConfig.GetDeviceLevel() >= minDeviceLevelAvailable;
			}else{
				return QualityConfig.GetDeviceLevel() < minDeviceLevelAvailable;
			}
		}
	}
}
