/*
 * Logs every vector delivered to Control and has no other effect.
 */
using UnityEngine;

public abstract class VectorControlTestReactorImpl : VectorControlReactorBase
{
    public override void Control(VectorControlTriggerBase trigger, Vector3 vector)
    {
        Log("Vector = " + vector.ToString());
    }
}
