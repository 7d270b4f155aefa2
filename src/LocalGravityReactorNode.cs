/*
 * On react, gives the target object, and optionally its direct children, a ConstantForce along the
 * object's local up axis. The force is magnitude times each rigidbody's mass, so every affected
 * body accelerates equally whatever its mass. All children use the parent's direction.
 */
using Newtonsoft.Json;
using UnityEngine;

public class LocalGravityReactorNode : BehaviorNode, iReactorNode
{
    public bool applyToChildren;
    public float magnitude;
    [JsonIgnore]
    private Vector3 localMagnitude;

    public LocalGravityReactorNode() : base() { }

    protected override void SetupHooks() {
        base.SetupHooks();

        AddObjectInHook();

        inputs.Add("react", new ReactorHook(this, new Reaction(React)));
    }

    public void React(NodeHookBase trigger, NodeHookBase hook) {
        float x = 0;
        float y = 0;
        float z = 0;

        Quaternion xRotation;
        Quaternion yRotation;
        Quaternion zRotation;

        // Base angles are zero, so each rotation applies the object's current local Euler angle
        // on that axis.
        xRotation = Quaternion.AngleAxis(x + Object.transform.localRotation.eulerAngles.x, Vector3.right);
        yRotation = Quaternion.AngleAxis(y + Object.transform.localRotation.eulerAngles.y, Vector3.up);
        zRotation = Quaternion.AngleAxis(z + Object.transform.localRotation.eulerAngles.z, Vector3.forward);

        Vector3 localUp = Vector3.up;
        // Multiplying in Y, X, Z order matches Unity's Euler convention, so localUp becomes world
        // up rotated by the object's local rotation. Example: an object turned 180° about X gets
        // roughly (0,-1,0), and a positive magnitude pushes downward.
        localUp = (yRotation * xRotation * zRotation) * localUp;
        localMagnitude = localUp * magnitude;

        if (Object.rigidbody != null) {
            Object.AddComponent<ConstantForce>();
            // Scaling by mass turns magnitude into an acceleration, so a 2 kg and a 5 kg body both
            // gain magnitude units per second squared.
            Object.constantForce.force = Object.rigidbody.mass * localMagnitude;
        }

        if (applyToChildren) {
            // Iterating a Transform visits only direct children, not deeper descendants.
            foreach (Transform t in Object.transform) {
                if (t.rigidbody != null) {
                    t.gameObject.AddComponent<ConstantForce>();
                    t.gameObject.constantForce.force = t.rigidbody.mass * localMagnitude;
                }
            }
        }
    }
}
