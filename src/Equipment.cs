/*
 * Equipment flags in which Hyper1 to Hyper3 each add the shared Hyper bit to their own, so Hyper2
 * is 1|4 = 5.
 */
using UnityEngine;

/// <summary>
/// Equipment
/// </summary>
[System.FlagsAttribute]
public enum Equipment
{
    None = 0,

    Hyper = 1,
    Hyper1 = Hyper | Hyper1Only,
    Hyper1Only = 2,
    Hyper2 = Hyper | Hyper2Only,
    Hyper2Only = 4,
    Hyper3 = Hyper | Hyper3Only,
    Hyper3Only = 8,

    Multiplier = 0x00000010,
    Lock = 0x00000020,

    Mission = 0x00000100,
    ColorSplash = 0x00000200,
    PlusSec2 = 0x00000400,
}
