/*
 * Unity component whose Start runs a coroutine that invokes a logging callback, then ends.
 */
using System;
using System.Collections;
using UnityEngine;

public class AbstractCoroutine : MonoBehaviour
{
    protected virtual IEnumerator CheckCondition(Action hasToRun){
        // Runs before any yield, so it executes inside the StartCoroutine call itself.
        hasToRun();
        yield break;
    }

    void Start()
    {
        StartCoroutine(CheckCondition(()=>{
            Debug.Log("Dentro del action");
        }));
    }
}
