/*
 * On breaking a freeze, deals this construct's damage to the DestructableObject under each
 * attachment the owner's combat lists as currently freezing it; a null or empty list does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class HammondBreakFreeze : Construct {

    protected override void OnBreakFreeze() {
        List<ConstructAttachment> freezers = owner.GetComponent<Character>().combat.currentlyFreezingConstructs;
        if (freezers != null && freezers.Count > 0) {
            foreach (ConstructAttachment freezer in freezers) {
                DestructableObject d = freezer.GetComponentInChildren<DestructableObject>();
                if (d)
                    d.Harm(damage);
            }
        }
    }
}
