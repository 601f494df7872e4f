/*
 * Configurator component that holds a SettingsDataJson as a serialized field.
 */
using Core.Json;
using UnityEngine;

public class SettingsConfigurator :  AbstractConfigurator {

    [Space(5)]
    public SettingsDataJson settings;
}
