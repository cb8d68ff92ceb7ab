/*
 * Screen positions Left, Right, Top and Bottom, plus None as the zero default.
 */
using UnityEngine;

public enum PositionScreen
{
    None,
    Left,
    Right,
    Top,
    Bottom
}
