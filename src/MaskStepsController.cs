/*
 * Drives an ordered list of MaskStep objects and hides all of them on Awake. PlayStep(n) activates
 * steps 0 through n and leaves the rest as they are.
 */
using System.Collections.Generic;
using UnityEngine;

public class MaskStepsController : MonoBehaviour {
	public List<MaskStep> steps;
	
	private void Awake(){
		StopAllSteps();
	}
	
	public void PlayStep(int stepNumber){
		if (steps == null || steps.Count == 0) {
			return;
		}
		
		MaskStep step;
		for (int i = 0; i < steps.Count; ++i) {
			step = steps[i];
			
			// A null entry logs an error and stops the loop, so the steps after it are skipped.
			if (step == null) {
				LogError("Empty step " + i);
				return;
			}
			
			// Example: stepNumber 2 activates indices 0, 1 and 2; a negative number activates
			// none.
			if(i <= stepNumber){
				step.PlayStep();
			}
		}
	}
	
	public void StopAllSteps(){
		if (steps == null || steps.Count == 0) {
			return;
		}
		
		MaskStep step;
		for (int i = 0; i < steps.Count; ++i) {
			step = steps[i];
			
			if (step == null) {
				LogError("Empty step " + i);
				return;
			}
			
			step.StopStep();
		}
	}
	
	public void PlayAllSteps(){
		if (steps == null || steps.Count == 0) {
			return;
		}
		
		MaskStep step;
		for (int i = 0; i < steps.Count; ++i) {
			step = steps[i];
			
			if (step == null) {
				LogError("Empty step " + i);
				return;
			}
				step.PlayStep();
		}
	}
	
	private void LogError(string message) {
		Debug.LogError("[" + GetType().Name + "] " + message);
	}
}
