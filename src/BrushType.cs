/*
 * Nine serializable brush shapes, as named values from Arc through Wedge.
 */
using System;

[Serializable]
public enum BrushType
{
    Arc, Box, CurveIn, CurveOut, Cylinder, Dome, Grass,
    Stairs, Wedge
}
