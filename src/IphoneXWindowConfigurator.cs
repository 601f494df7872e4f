using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class IphoneXWindowConfigurator : MonoBehaviour {
    #pragma warning disable 108

    private RectTransform rectTransform;

  	private bool hasToUpdate;

    private float topMargin = 0.945f;

    private float bottomMargin = 0.055f;

    #pragma warning restore 108

    private void OnEnable() {
      #if PLATFORM_IOS
      if(UnityEngine.iOS.Device.generation == UnityEngine.iOS.DeviceGeneration.iPhoneX){
        ConfigureWindowRect();
      }
      #endif
    }

    private void ConfigureWindowRect(){
      hasToUpdate = true;
      rectTransform = GetComponent<RectTransform>();
      rectTransform.anchorMin = new Vector2(rectTransform.anchorMin.x, bottomMargin);
      rectTransform.anchorMax = new Vector2(rectTransform.anchorMax.x, topMargin);
      rectTransform.offsetMin = Vector2.zero;
      rectTransform.offsetMax = Vector2.zero;
    }

  	private void Update() {
  		if(hasToUpdate){
        if(rectTransform.offsetMin != Vector2.zero){
          rectTransform.offsetMin = Vector2.zero;
        }
        if(rectTransform.offsetMax != Vector2.zero){
          rectTransform.offsetMax = Vector2.zero;
        }
      }
  	}

}
