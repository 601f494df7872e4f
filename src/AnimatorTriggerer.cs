/*
 * Sets Animator parameters by id. Each entry in the triggers list names an animator, a parameter,
 * a value and a type, and TriggerAnim applies every entry whose id matches, so one id can drive
 * several animators at once. OnEnable and OnDisable fire their configured ids only when those ids
 * are non-empty.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class AnimatorTriggerer : MonoBehaviour
{
    [System.Serializable]
    public enum AnimatorParameterType
    {
        BOOL,
        FLOAT,
        TRIGGER
    }

    [System.Serializable]
    public class AnimatorTriggerData
    {
        public string id;

        public Animator animator;
        /// <summary>
        /// Animator parameter name used by all three types, not only TRIGGER; boolVal and floatVal
        /// are read only for BOOL and FLOAT.
        /// </summary>
        public string trigger;
		    public bool boolVal;
        public float floatVal;

        public AnimatorParameterType type = AnimatorParameterType.TRIGGER;
    }

    public List<AnimatorTriggerData> triggers;

    public string OnEnableID = "";
    public string OnDisableID = "";

    void OnEnable()
    {
        if (!String.IsNullOrEmpty(OnEnableID))
        {
            TriggerAnim(OnEnableID);
        }
    }

    void OnDisable()
    {
        if (!String.IsNullOrEmpty(OnDisableID))
        {
            TriggerAnim(OnDisableID);
        }
    }

    /// <summary>
    /// Scans the whole list and applies every entry whose id matches exactly (case-sensitive), not
    /// just the first. Entries that are null or have no animator are skipped.
    /// </summary>
    public void TriggerAnim(string id)
    {
        foreach (AnimatorTriggerData data in triggers)
        {
            if (data != null && data.id.Equals(id))
            {
                if (data.animator != null)
                {
                    if(data.type == AnimatorParameterType.BOOL)
                    {
                        data.animator.SetBool(data.trigger, data.boolVal);
                    }
                    else if (data.type == AnimatorParameterType.FLOAT)
                    {
                        data.animator.SetFloat(data.trigger, data.floatVal);
                    }
                    else if (data.type == AnimatorParameterType.TRIGGER)
                    {
                        data.animator.SetTrigger(data.trigger);
                    }
                }
            }
        }
    }
}
