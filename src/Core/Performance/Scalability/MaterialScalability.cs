/*
 * Picks one of three material arrays for a renderer once, in Awake, by device level. VeryLow takes
 * veryLowMaterials, a level at or above minDeviceLevelAvailable (Medium by default) takes
 * highMaterials, and anything else, including Low and NotSet, takes lowMaterials.
 */
using UnityEngine;
using ElmeNex.Core.Utils;

using Core.Performance.Scalability;

namespace Core.Performance.Scalability{
	public class MaterialScalability : MonoBehaviour {
		public Material[] veryLowMaterials;
		public Material[] lowMaterials;
		public Material[] highMaterials;

		public Renderer thisRenderer;

		public QualityConfig.DeviceLevel minDeviceLevelAvailable = QualityConfig.DeviceLevel.Medium; 
		
		
		void Reset(){
			thisRenderer = GetComponent<Renderer>();
		}

		void Awake(){
			if(thisRenderer == null){
				Debug.LogWarning("renderer of " + name + " not setted. Using Explicit GetComponent");
				thisRenderer = GetComponent<Renderer>();
			}
			
			if(lowMaterials.Length != highMaterials.Length){
				// A length mismatch only logs an error; the assignment still goes ahead.
				Debug.LogError("materials not configured correctly");
			}
			
			Material[] materials = getMaterials();
			
			// A null or empty array leaves the renderer's existing materials in place.
			if(materials != null && materials.Length > 0){
				thisRenderer.materials = materials;
			}
		}
		
		protected Material[] getMaterials(){
			//materials are setted like veryLowMaterials[i] < highMaterials[i]
			if(QualityConfig.GetDeviceLevel() == QualityConfig.DeviceLevel.VeryLow){
				return veryLowMaterials;
			}else if(QualityConfig.GetDeviceLevel() >= minDeviceLevelAvailable){
				return highMaterials;
			}else{
				return lowMaterials;
			}
		}

	}
}
