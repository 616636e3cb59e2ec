/*
 * Serializable rotation data: an angle, a pivot type defaulting to fixedAlign, and a pivot point
 * defaulting to (0.5, 0.5).
 */
using UnityEngine;
using System;
[Serializable]
public class RotationSettings{
public float angle;
public PivotType type= PivotType.fixedAlign;
public Vector2 pivot= new Vector2(0.5f, 0.5f);}
