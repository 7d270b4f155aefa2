using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// EnableDisableObjectByPrefixReactorImpl is a concrete implementation of reactor base with the funcationality of
/// Enable Disable Object By Prefix Reactor Behavior
/// </summary>
public abstract class EnableDisableObjectByPrefixReactorImpl : FireReactorBase {
    public List<string> enableObjectsByPrefix;
    public List<string> disableObjectsByPrefix;
    public bool OnFireFindPrefixes;
    public List<GameObject> enableObjects;
    public List<GameObject> disableObjects;

    /// <summary>
    /// Found objects build up across searches and are never removed.
    /// </summary>
    List<GameObject> enableObjectPrefixes;
    List<GameObject> disableObjectPrefixes;
    /// <summary>
    /// Invariant-culture IsPrefix, which is a culture-aware comparison but independent of the
    /// device's locale.
    /// </summary>
    static private CompareInfo stringCompare = CultureInfo.InvariantCulture.CompareInfo;
    
    protected EnableDisableObjectByPrefixReactorImpl(){
        enableObjectPrefixes = new List<GameObject>();
        disableObjectPrefixes = new List<GameObject>();
        enableObjectsByPrefix = new List<string>();
        disableObjectsByPrefix = new List<string>();
        enableObjects = new List<GameObject>();
        disableObjects = new List<GameObject>();
    }

    #region MonoBehavior
    /// <summary>
    /// By default the search runs once at Start, so objects created later are found only when
    /// OnFireFindPrefixes is set.
    /// </summary>
    void Start(){
        if(!OnFireFindPrefixes){
            FindPrefixObjects();
        }
    }
    #endregion MonoBehavior

    #region EnableObjects

    public override void Fire ()
    {
        if(OnFireFindPrefixes){
            FindPrefixObjects();
        }
        // Prefix matches are applied before the explicit lists, so the explicit lists win. Within
        // each step, disabling follows enabling, so an object in both ends up inactive.
        ActivatePrefixModule();
        EnableObjectsInList(enableObjects);
        DisableObjectsInList(disableObjects);
    }

    void EnableObjectsInList(List<GameObject> objectList){
        if(objectList.Count > 0){
            foreach(GameObject o in objectList){
                // Enabling has no experience-root check, unlike disabling.
                if(o == null){
                    Debug.LogWarning("There is an object within the enabled object's list that is null ");
                }
                else{
                    o.SetActive(true);
                }
            }
        }
    }
    #endregion EnableObjects

    #region DisableObjects
    void DisableObjectsInList(List<GameObject> objectList){
        if(objectList.Count > 0){
            foreach(GameObject o in objectList){
                if(o == null){
                    Debug.LogWarning("There is an object within the disabled object's list that is null ");
                }
                else if(o != gameObject.transform.root.GetChild(0).gameObject){
                    o.SetActive(false);
                }
                else{
                    Debug.LogError("Disabling the experience root is not allowed in " + GetType().ToString() + " [" + GetInstanceID().ToString() + " ]");
                }
            }
        }
    }
    #endregion DisableObjects
    
    #region FindPrefix
    void FindPrefixObjects(){
        //only process if we have something to compare with
        if(enableObjectsByPrefix.Count > 0 || disableObjectsByPrefix.Count > 0){
            int counter = 0;
            Transform[] transformList = gameObject.transform.root.gameObject.GetComponentsInChildren<Transform>(true);
            //gets the highest count to continue the loop
            if(enableObjectsByPrefix.Count > disableObjectsByPrefix.Count){
                counter = enableObjectsByPrefix.Count;
            }
            else{
                counter = disableObjectsByPrefix.Count;
            }
            
            //check to see if the transform name starts with one of the prefixes we're looking for, if it does
            //add it to the corresponding collection.
            foreach(Transform t in transformList){
                var transformName = t.name;
                for(int i = 0; i < counter; i++){
                    if(i < enableObjectsByPrefix.Count){
                        //check to see if the name of the object starts with the prefix we're looking for, if it's not in the list add it to the enable list
                        if(stringCompare.IsPrefix(transformName, enableObjectsByPrefix[i]) == true){
                            if(!enableObjectPrefixes.Contains(t.gameObject)){
                                enableObjectPrefixes.Add(t.gameObject);
                                Log(GetType().ToString() + " [" + GetInstanceID().ToString() + " ] - Added: " + t.name + " to enableRenList");
                            }
                        }
                    }
                    if(i < disableObjectsByPrefix.Count){
                        //check to see if the name of the object starts with the prefix we're looking for, if it's not in the list add it to the disable list
                        if(stringCompare.IsPrefix(transformName, disableObjectsByPrefix[i]) == true){
                            if(!disableObjectPrefixes.Contains(t.gameObject)){
                                disableObjectPrefixes.Add(t.gameObject);
                                Log(GetType().ToString() + " [" + GetInstanceID().ToString() + " ] - Added: " + t.name + " to disableRenList");
                            }
                        }
                    }

                }
            }
        }


    }
    void ActivatePrefixModule(){
        if(enableObjectPrefixes.Count > 0 || disableObjectPrefixes.Count > 0){
            Log(GetType().ToString() + " [" + GetInstanceID().ToString() + " ] - Prefix Module Activated");
            EnableObjectsInList(enableObjectPrefixes);
            DisableObjectsInList(disableObjectPrefixes);
        }
    }
    #endregion FindPrefix
}
