/*
 * Static table of seven PowerUPItem entries, each built from a name and two integers, shared
 * through one public array.
 */
using UnityEngine;

public static class PowerUpsPH
{
    public static PowerUPItem[] powerUps = new PowerUPItem[]
    {
        new PowerUPItem("Blaster", 20, 30),
        new PowerUPItem("Directional", 30, 35),
        new PowerUPItem("CrystalBomb", 30, 45),
        new PowerUPItem("Bomb", 35, 40),
        new PowerUPItem("ColorBomb", 40, 50),
        new PowerUPItem("Movements", 60, 75),
        new PowerUPItem("Loot", 60, 75)
    };
}
