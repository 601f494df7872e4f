/*
 * Unity component base that keeps the Configurator passed to SetConfigurator and shows two JSON
 * toggles in the inspector.
 */
using UnityEngine;
using Core.Json;

public class AbstractConfigurator : MonoBehaviour {

    protected Configurator configurator;

    [Space(5f)]
    public bool saveJson = false;
    [Space(5f)]
    public bool reloadJson = false;

    public void SetConfigurator (Configurator configurator) {
        this.configurator = configurator;
    }
}
