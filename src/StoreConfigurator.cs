/*
 * Configurator component that holds a StoreDataJson as a serialized field.
 */
using Core.Json;
using UnityEngine;

public class StoreConfigurator : AbstractConfigurator {

    [Space(5)]
    public StoreDataJson store;
}
