using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A screen rectangle (top-left origin) that MouseInteraction hit-tests and sends mouse messages
/// to; the smallest depth wins where rectangles overlap.
/// </summary>
public interface Rectangular {
    Rect rect { get; set; }
    Rect interactionArea { get; }
    int depth { get; }
    GameObject attachedObject { get; }
    bool enabled { get; set; }
    List<Rectangular> children { get; }
}
