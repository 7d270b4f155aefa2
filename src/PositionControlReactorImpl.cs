/*
 * Moves this object in local space in response to control values. Each value times speed is added
 * to the selected axis, or to all three for All, and the result is optionally clamped to the
 * min/max box.
 */
using UnityEngine;

public abstract class PositionControlReactorImpl : ControlReactorBase 
{
    
    public AxisName axis = AxisName.All;
    public float speed = 1;
    public bool useLimits = true;

    public Vector3 min = new Vector3(-100, -100, -100);
    public Vector3 max = new Vector3( 100,  100,  100); 


    public override void Control(float val) 
    {

        float newVal = val * speed;
        // localPosition is used, so movement and limits are relative to the parent.
        Vector3 currentPos = transform.localPosition;

        switch( axis ) 
        {
            case AxisName.All:
                currentPos.x += newVal;
                currentPos.y += newVal;
                currentPos.z += newVal;
                break;
            case AxisName.X:
                currentPos.x += newVal;
                break;
            case AxisName.Y:
                currentPos.y += newVal;
                break;
            case AxisName.Z:
                currentPos.z += newVal;
                break;
        }

        // Clamping is per component and applies to all three, even when only one axis moved. With
        // speed 0.5 and val 2, an x of 99.8 becomes 100.8 and is clamped to 100. An object placed
        // outside the box snaps inside on the first call.
        if( useLimits ) 
        {
            if( currentPos.x < min.x ) currentPos.x = min.x;
            if( currentPos.y < min.y ) currentPos.y = min.y;
            if( currentPos.z < min.z ) currentPos.z = min.z;
            if( currentPos.x > max.x ) currentPos.x = max.x;
            if( currentPos.y > max.y ) currentPos.y = max.y;
            if( currentPos.z > max.z ) currentPos.z = max.z;
        }

        transform.localPosition = currentPos;

    }

    public enum AxisName 
    {
        All, X, Y, Z
    }
}
