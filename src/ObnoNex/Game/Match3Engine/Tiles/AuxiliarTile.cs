using UnityEngine;

public class AuxiliarTile : AbstractTile
{
}
