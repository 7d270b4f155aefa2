using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ConstantRotationReactorImpl is a concrete implementation of reactor base with the funcationality of
/// Constant Rotation Reactor Behavior
/// </summary>
public abstract class ConstantRotationReactorImpl : FireReactorBase {
    //Controls for how you would like the object to rotate
    public RotationAxis selectedAxis = RotationAxis.Y;
    /// <summary>
    /// Degrees per second. The sign sets the direction, and Fire refuses a rate of 0.
    /// </summary>
    public float rotationRate = 90;
    /// <summary>
    /// Seconds before the rotation stops on its own; 0 or less means no time limit.
    /// </summary>
    public float rotationTimer;
    /// <summary>
    /// Full turns before stopping; 0 or less means no limit. Fractions work, so 0.5 stops after 180
    /// degrees.
    /// </summary>
    public float numberOfRotations;
    public bool relativeToWorld;
    //Reset Values.
    public bool resetOnDisable;
    public bool resetWhenFinished;
    bool processingRotation;
    bool delayedStop;
    /// <summary>
    /// Captured when the behavior activates; reset and StopAtStartingPoint return to it.
    /// </summary>
    Quaternion initialOrientation;

    float currentTime = 0.0f;
    float currentRotation = 0.0f;

    #region RotationAxis enum
    public enum RotationAxis {
        X,
        Y,
        Z
    }
    #endregion
    
    /// <summary>
    /// Called when Behavior is enabled. Override for functionality.
    /// </summary>
    protected override void ActivateBehavior() {
        if(rotationRate == 0){
            Debug.LogError(GetType().ToString() +" [ " + GetInstanceID().ToString() + " ] - Rotation Rate should not be 0 ");
        }
        //stores the orientation the object is reset to.
        initialOrientation = GetOrientation();
    }
	public override void Fire ()
    {
        if(rotationRate == 0){
            Debug.LogError(GetType().ToString() +" [ " + GetInstanceID().ToString() + " ] - Rotation Rate should not be 0 ");
            return;
        }
        // Fire only sets the flag. Elapsed time and rotation are cleared only by a reset, so
        // firing again without one resumes the old totals, and a timer already past its limit
        // stops on the next frame.
        processingRotation = true;
    }
	public override void UpdateBehavior () {
        // The timer runs first, so a frame that reaches the time limit does not rotate.
        RunTimer();
        if(processingRotation){
            RotateObject(rotationRate);// Rotates the object based on the axis selected.
        }
    }
    /// <summary>
    /// Called when the Behavior is disabled. Override for functionality.
    /// </summary>
    protected override void DeactivateBehavior() {
        if(resetOnDisable){
            ResetConstantRotationReactor();
        }  
    }
    /// <summary>
    /// Resets the ConstantRotationReactor Behavior. Override for functionality.
    /// </summary>
    public override void ResetBehavior() {
        ResetConstantRotationReactor();
    }
    /// <summary>
    /// Rotates the object based on the axis selected in the editor.
    /// </summary>
    /// <param name="rate">Rate.</param>
    void RotateObject(float rate){
        if(processingRotation){
            switch(selectedAxis){
            case RotationAxis.X:
                if(relativeToWorld){
                    // Each frame turns by rate * deltaTime degrees; for example 90 * 0.02 gives
                    // 1.8 degrees.
                    transform.Rotate(new Vector3((rate * Time.deltaTime), 0, 0), Space.World);
                }
                else{
                    transform.Rotate(new Vector3((rate * Time.deltaTime), 0, 0), Space.Self);
                }
                break;
            case RotationAxis.Y:
                if(relativeToWorld){
                    transform.Rotate(new Vector3(0, (rate * Time.deltaTime), 0), Space.World);
                }
                else{
                    transform.Rotate(new Vector3(0, (rate * Time.deltaTime), 0), Space.Self);
                }
                break;
            case RotationAxis.Z:
                if(relativeToWorld){
                    transform.Rotate(new Vector3(0, 0, (rate * Time.deltaTime)), Space.World);
                }
                else{
                    transform.Rotate(new Vector3(0, 0, (rate * Time.deltaTime)), Space.Self);
                }
                break;
            default:
                break;
            }
            CheckRotation();
        }
    }
    /// <summary>
    /// Run the timer to find out if it passed the time limit to stop.
    /// </summary>
    void RunTimer(){
        if(rotationTimer > 0 && processingRotation){
            currentTime += Time.deltaTime;
            if(currentTime >= rotationTimer){
                processingRotation = false;
                LogWarning(GetType().ToString() + " [ " + GetInstanceID().ToString() +" ]  - Max Time Reached: " + currentTime);
                if(resetWhenFinished){
                    ResetConstantRotationReactor();
                }
            }
        }
    }
    /// <summary>
    /// Keeps track of the rotation done so far and stops once the number of rotations is reached.
    /// </summary>
    void CheckRotation(){
        if(numberOfRotations > 0){
            // Uses the absolute value, so negative rates also count toward the limit. For example,
            // 2 rotations at 90 deg/s stop after about 8 seconds, or 720 degrees.
            currentRotation += Mathf.Abs(rotationRate * Time.deltaTime);//Updated to include rates of changes.
            if((float)(currentRotation/360f) >= numberOfRotations){
                processingRotation = false;
                CheckFinalOrientation();
                LogWarning(GetType().ToString() +" [ " + GetInstanceID().ToString() + " ] - Max Rotations Reached: " + (currentRotation/360f).ToString());
                if(resetWhenFinished){
                    ResetConstantRotationReactor();
                }
            }
        }
    }
    /// <summary>
    /// Checks the final orientation of the object vs. what the current rotation calcualtion is
    /// if they are not equal the function calls to hard set the orientation.
    /// </summary>
    void CheckFinalOrientation(){
        // Per-frame steps overshoot the target, so rounded degrees are compared; for example 720.9
        // rounds to 721, not 720, and the object is snapped back.
        if(Mathf.RoundToInt(currentRotation) != Mathf.RoundToInt(numberOfRotations*360)){
            LogWarning(GetType().ToString() + " [ " + GetInstanceID().ToString() + " ] - Final Rotation: " + currentRotation + " != " + (numberOfRotations*360).ToString() + ", Adjusting....... ");
            float totalRotations = Mathf.RoundToInt(numberOfRotations*360);
            LogWarning(GetType().ToString() +" [ " + GetInstanceID().ToString() + " ] - New Rotation: "+ (totalRotations).ToString());
            // Turns the initial orientation by the target angle on the selected axis, in the rate's direction.
            float signedRotation = Mathf.Sign(rotationRate) * totalRotations;
            Vector3 axisAngles = selectedAxis == RotationAxis.X ? new Vector3(signedRotation, 0, 0) : (selectedAxis == RotationAxis.Y ? new Vector3(0, signedRotation, 0) : new Vector3(0, 0, signedRotation));
            if(relativeToWorld){
                transform.rotation = Quaternion.Euler(axisAngles) * initialOrientation;
            }
            else{
                transform.localRotation = initialOrientation * Quaternion.Euler(axisAngles);
            }
        }
    }
    /// <summary>
    /// gets the world or local orientation based on the boolean relative to world
    /// </summary>
    /// <returns>The orientation.</returns>
    Quaternion GetOrientation(){
        if(relativeToWorld){
            return transform.rotation;
        }
        else{
            return transform.localRotation;
        }
    }
    /// <summary>
    /// Checks to see if the object is still rotating
    /// </summary>
    public bool Processing(){
        return processingRotation;
    }
    /// <summary>
    /// Checks to see if a delayed stop is pending
    /// </summary>
    public bool ProcessingDelayedStop(){
        return delayedStop;
    }
    /// <summary>
    /// Resets the constant rotation reactor.
    /// </summary>
    void ResetConstantRotationReactor(){
        LogWarning(GetType().ToString() +" [ " + GetInstanceID().ToString() + " ]  - Reseting Rotation Values");
        // Returns to the initial orientation and clears the counters, but leaves
        // processingRotation as it is.
        HardSetOrientation(initialOrientation);
        currentTime = 0.0f;
        currentRotation = 0.0f;
    }
    /// <summary>
    /// Hards the set orientation.
    /// </summary>
    /// <param name="orientation">Orientation.</param>
    void HardSetOrientation(Quaternion orientation){
        // Sets the whole orientation, on all three axes.
        if(relativeToWorld){
            transform.rotation = orientation;
        }
        else{
            transform.localRotation = orientation;
        }
    }
    /// <summary>
    /// Stops the object rotation and resets, parson by the setting sent from the Stop Constant Rotation Reactor Component.
    /// </summary>
    /// <param name="reset">If set to <c>true</c> reset.</param>
    /// <param name="stopReactor">Stop reactor.</param>
    public void StopRotation(bool reset, StopConstantRotationReactorImpl stopReactor){
        processingRotation = false;
        // stopReactor is dereferenced here, so it must not be null.
        Log(GetType().ToString() +" [ " + GetInstanceID().ToString() + " ]  - Stopped by: " + stopReactor.GetType().ToString() + "[ " + stopReactor.GetInstanceID() + " ]");
        if(reset){
            ResetConstantRotationReactor();
        }
    }
    /// <summary>
    /// Stops the rotation at a later time when it detects that the orientation is within 1 degree
    /// </summary>
    /// <returns>The at starting point.</returns>
    /// <param name="reset">If set to <c>true</c> reset.</param>
    /// <param name="stopReactor">Stop reactor.</param>
    public IEnumerator StopAtStartingPoint(bool reset, StopConstantRotationReactorImpl stopReactor){
        delayedStop = true;
        while(delayedStop){
            // Compares the world or local orientation, per relativeToWorld, with initialOrientation. The
            // loop ends only once the two are within 1 degree.
            if(Quaternion.Angle(GetOrientation(), initialOrientation) < 1){
                processingRotation = false;
                delayedStop = false;
                HardSetOrientation(initialOrientation);
                if(reset){
                    ResetConstantRotationReactor();
                }
            }
            //rather than waitforseconds use fixed update to prevent overlap
            yield return new WaitForFixedUpdate();
        }
    }


}
