/*
 * Fire copies originalObject to locationReference's position and rotation, or to the original's
 * own when that is unset, puts it under the original's parent with the original's local scale, and
 * names it from a fixed prefix, the original's name, the suffix and a counter. An unset original,
 * an empty suffix or an attempt to clone its own GameObject only logs an error.
 */
using System;
using UnityEngine;

/// <summary>
/// CloneObjectReactorImpl is a concrete implementation of reactor base with the funcationality of
/// Clone Object Reactor Behavior
/// </summary>
public abstract class CloneObjectReactorImpl : FireReactorBase {
    /// <summary>
    /// Example: original Crate, suffix red and counter 1 give DCPFX_Crate_red_1, whose second-last
    /// underscore part is the suffix.
    /// </summary>
    const string prefix = "DCPFX_";
    public GameObject originalObject;
    public Transform locationReference;
    public string suffix;
    int cloneCounter = 1;

    
	public override void Fire ()
    {
        CloneObject();
    }
    void CloneObject(){
        if (originalObject == null){
            Debug.LogError(GetType().ToString() + " [ " + GetInstanceID().ToString() + " ]- Original Object to clone is empty!");
            return;
        }
        if (string.IsNullOrEmpty(suffix)) {
            Debug.LogError(GetType().ToString() + " [ " + GetInstanceID().ToString() + " ]- Suffix is empty!!");
            return;
        }
        if (originalObject != gameObject){
            GameObject clone;
            if (locationReference != null){
                clone = Instantiate(originalObject, locationReference.position, locationReference.rotation) as GameObject;  
            }
            else{
                clone = Instantiate(originalObject, originalObject.transform.position, originalObject.transform.rotation) as GameObject;
            }
            clone.SetActive(false);
            clone.transform.parent = originalObject.transform.parent;
            clone.name = prefix + originalObject.name + "_" +suffix + "_" + cloneCounter;
            // Reparenting keeps the world scale, so local scale is copied back to match the
            // original under the shared parent.
            clone.transform.localScale = originalObject.transform.localScale;
            clone.SetActive(true);
            this.cloneCounter++;
        }
        else{
            Debug.LogError(GetType().ToString() + " [ " + GetInstanceID().ToString() + " ]- Clone Object Reactor can't clone itself!");
        }
    }

}
