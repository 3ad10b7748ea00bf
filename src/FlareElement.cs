/*
 * Serializable data for one element: UV offset, color, rotate flag, scale and offset.
 */
using System;
using UnityEngine;

[Serializable]
public class FlareElement
{
    public Vector4 uvOffset;
    public Color color;
    public bool rotate;
    public float scale;
    public float offset;
}
