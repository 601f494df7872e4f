using System;
using UnityEngine;

/// <summary>
/// Serialized data for one heroic memory entry on the map.
/// </summary>
[Serializable]
public class HeroicMemoryConfiguration {

    public string chapterName;

    // <summary>
    // El progression sería el identificador único dentro de un capítulo
    // ej. arp_1 es el progression que almacena la información de PRÓLOGO:
    // ARENA 1
    // </summary>
    public string progressionName;

    // <summary>
    // La cantidad de llaves para desbloquear el siguiente
    // </summary>
    public int keysToUnlock;

    // <summary>
    // El número de nivel en el mapa para exhibición de información
    // </summary>
    public int levelNumber;

    // <summary>
    // Si el recuerdo heroico rebloqueado, se puede volver a desbloquear con monedas
    // o no.
    // </summary>
    public bool canBuyWithHardCoins;

    // <summary>
    // La cantidad de monedas necesarias para rebloquear.
    // </summary>
    public int hardCoinsToUnlock;

    // <summary>
    // Si es verdaero extrae la key en base a capítulos externos, de lo contrario accede directamente a su capítulo
    // </summary>
    public bool isFromOtherChapter;

    // <summary>
    // Si es verdadero, no es posible el cerrado de la ventana.
    // </summary>
    public bool disableClosing;


    // <summary>
    // Anclaje de la pathDrawer para saber en que lugar debe accionarse el recuerdo heroico en el mapa.
    // </summary>
    public Transform mapAnchor;

    // <summary>
    // Dirección x, y, z que no queda más remedio que videar para calcular el centro de lo que se muestra en el mapa (La posición car)
    // </summary>
    public Vector3 offset3D;

    // <summary>
    // El prefab que contiene la imágen que representa al recuerdo heroico
    // </summary>
    public GameObject prefab;

}
