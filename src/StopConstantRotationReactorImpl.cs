/*
 * When fired, goes through the list of ConstantRotationReactorImpl references and halts each one
 * that is currently rotating. It either stops the rotation at once or lets the reactor rotate back
 * to its starting point, passing resetReactor and itself along in both cases. Reactors that are
 * not rotating are only reported as errors.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// StopConstantRotationReactorImpl prevents a list of referenced 
/// ConstantRotationReactors from rotating any further and can optionally 
/// force them to reset their starting orientation to the moment when this 
/// reactor fired.  This uses the Fire mechanism.
/// </summary>

public abstract class StopConstantRotationReactorImpl : FireReactorBase
{
    public enum StopMethod
    {
        StopRotation,
        StopAtOriginalOrientation,
    }
    
    public StopMethod stopMethod = StopMethod.StopRotation;
    
    public bool resetReactor = false;
    
    public List<ConstantRotationReactorImpl> constantRotationReactors = new List<ConstantRotationReactorImpl>();
    
    public override void Fire()
    {
        StopReactors();
    }
    
    private void StopReactors()
    {
        // Each entry is checked and handled on its own, so an idle reactor is logged and the loop
        // goes on to the rest.
        for(int i = 0; i < constantRotationReactors.Count; i++)
        {
            if(stopMethod == StopMethod.StopRotation)
            {
                if(constantRotationReactors[i].Processing())
                {
                    constantRotationReactors[i].StopRotation(resetReactor, this);
                }
                else
                {
                    Debug.LogError(GetType().ToString()+" [ "+GetInstanceID().ToString()+" ]  - "+constantRotationReactors[i].GetType().ToString()+" [ "+constantRotationReactors[i].GetInstanceID().ToString()+" ] - Is not rotating.");
                }
            }
            else if(stopMethod == StopMethod.StopAtOriginalOrientation)
            {
                if(constantRotationReactors[i].Processing())
                {
                    // The coroutine is started on the rotation reactor rather than on this one, so
                    // its lifetime follows that reactor's object and not this reactor's.
                    constantRotationReactors[i].StartCoroutine(constantRotationReactors[i].StopAtStartingPoint(resetReactor, this));
                }
                else
                {
                    Debug.LogError(GetType().ToString()+" [ "+GetInstanceID().ToString()+" ]  - "+constantRotationReactors[i].GetType().ToString()+" [ "+constantRotationReactors[i].GetInstanceID().ToString()+" ] - Is not rotating.");
                }
            }
        }
    }
}
