/*
 * Flag values grouped by byte: the ShopItem, RareItem and SpinItem masks each cover one byte, so
 * item & mask tests group membership.
 */
using UnityEngine;

/// <summary>
/// Calvirix item
/// </summary>
[System.FlagsAttribute]
public enum CalvirixItem
{
    None = 0,

    ShopItem = 0x000000FF,


    Plus5sec = 1,
    NewHypers = 2,
    BonusScore = 4,

    RareItem = 0x0000FF00,
    ColorSplash = 0x0000100,
    TimePlus = 0x0000200,
    SpecialBonus = 0x00000400,
    Combination = 0x00000800,

    SpinItem = 0x00FF0000,
    Multiplier = 0x00020000,
    LastSpurt = 0x00040000,
    EasyCombo = 0x00080000,
}
