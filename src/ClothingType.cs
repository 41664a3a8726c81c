/*
 * Three serializable clothing kinds as named values: Skinned, Hat and Body.
 */
using System;

[Serializable]
public enum ClothingType
{
    Skinned, Hat, Body
}
