/*
 * Scales this object in world terms in response to control values. Each value times speed is added
 * to the selected components of its lossy (world) scale. Every component is then clamped to
 * minScale..maxScale, and the result is converted back to a local scale.
 */
using UnityEngine;

public abstract class ScaleControlReactorImpl : ControlReactorBase 
{
    public AxisName axis = AxisName.All;
    public float speed = 1;
    public float maxScale = 100;
    public float minScale = .1f;

    public override void Control(float val) 
    {

        float newVal = val * speed;
        // lossyScale is the world scale, so the min and max limits apply to the object's apparent
        // size, not its local value.
        Vector3 currentScale = transform.lossyScale;

        switch( axis ) 
        {
            case AxisName.All:
                currentScale.x += newVal;
                currentScale.y += newVal;
                currentScale.z += newVal;
                break;
            case AxisName.X:
                currentScale.x += newVal;
                break;
            case AxisName.Y:
                currentScale.y += newVal;
                break;
            case AxisName.Z:
                currentScale.z += newVal;
                break;
        }

        // All three components are clamped, not only the changed ones.
        if(currentScale.x < minScale)
            currentScale.x = minScale;
        if(currentScale.y < minScale)
            currentScale.y = minScale;
        if(currentScale.z < minScale)
            currentScale.z = minScale;

        if( currentScale.x > maxScale)
            currentScale.x = maxScale;
        if(currentScale.y > maxScale)
            currentScale.y = maxScale;
        if(currentScale.z > maxScale)
            currentScale.z = maxScale;

        // Dividing by the parent's world scale turns the target world scale into a local one. With
        // parent scale 2, world scale 1, val 0.5 and speed 1, the target is 1.5, stored as local
        // 0.75.
        if(transform.parent != null)
            transform.localScale = new Vector3(currentScale.x/(transform.parent.lossyScale.x), currentScale.y/(transform.parent.lossyScale.y), currentScale.z/(transform.parent.lossyScale.z));
        else
            transform.localScale = currentScale;
    }

    public enum AxisName 
    {
        All, X, Y, Z
    }
}
