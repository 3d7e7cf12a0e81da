/*
 * Serializable record holding one int array per car named below.
 */
using UnityEngine;

[System.Serializable]
public class UnlockedUpdateLevels
{
    public int[] miniCooper;
    public int[] dodge;
    public int[] porshce;
    public int[] mercedes;
}
