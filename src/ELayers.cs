/*
 * Gives names to the Unity layer numbers the game's objects use.
 */
using UnityEngine;

public enum ELayers
{
    Car = 8,
    Obstacle = 11,
    Drill = 12,
    Collectible = 13,
    CarBlowArea = 21
}
