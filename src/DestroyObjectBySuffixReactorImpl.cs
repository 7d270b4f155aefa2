using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// DestroyObjectBySuffixReactorImpl is a concrete implementation of reactor base with the funcationality of
/// Destroy Object By Suffix Reactor Behavior
/// </summary>
public abstract class DestroyObjectBySuffixReactorImpl : FireReactorBase {
    const string prefix = "DCPFX_";
    //your suffix controls
    public List<string> destroyObjectsBySuffixes;
    /// <summary>
    /// Matches build up across fires. Destroyed entries are never removed, and TrimExcess only
    /// shrinks the list's capacity.
    /// </summary>
    List<GameObject> destroyObjectList;
    
    protected DestroyObjectBySuffixReactorImpl(){
        destroyObjectList = new List<GameObject>();
        destroyObjectsBySuffixes = new List<string>();
    }

	public override void Fire ()
    {
        FindPrefixObjects();
        ActivatePrefixModule();
    }
    /// <summary>
    /// Finds the prefix objects set in the editor.
    /// </summary>
    void FindPrefixObjects(){
        // Splits on '_' and takes the second-to-last segment as the suffix. For example,
        // "DCPFX_Box_A_3" gives "A", so a suffix that contains '_' never matches.
        char[] finder = new char[]{'_'};
        if(destroyObjectsBySuffixes.Count > 0){
            //Gets all of the transforms in the scene.
            Transform[] objects = gameObject.transform.root.gameObject.GetComponentsInChildren<Transform>(true);
            foreach(Transform t in objects){
                //Finds out what is the prefix assigned to the object.
                for(int x = 0; x < destroyObjectsBySuffixes.Count; x++){
                    if(t.name.StartsWith(prefix)){
                        string[] subStrings = t.name.Split(finder);
                        string currentSuffix = subStrings[subStrings.Length-2];
                        //adds it to one of the lists if the names match.
                        if(string.Equals(currentSuffix,destroyObjectsBySuffixes[x])){
                            if(!destroyObjectList.Contains(t.gameObject)){
                                destroyObjectList.Add(t.gameObject);
                                Log(GetType().ToString() + " [" + GetInstanceID().ToString() + " ] - Added: " + t.name + " to enableRenList");
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Activates the prefix module and calls the methiods to destoy the 
    /// </summary>
    void ActivatePrefixModule(){
        if(destroyObjectList.Count > 0){
            Log(GetType().ToString() + " [" + GetInstanceID().ToString() + " ] - Prefix Module Activated");
            DestroyObjectsInList(destroyObjectList);
        }
    }
    /// <summary>
    /// Destroies objects that are in lists.
    /// </summary>
    /// <param name="objectList">Object list.</param>
    void DestroyObjectsInList(List<GameObject> objectList){
        if(objectList.Count > 0){
            foreach(GameObject o in objectList){
                //safety check to make sure the experience root isn't marked for destruction.
                if(o != gameObject.transform.root.GetChild(0).gameObject){
                    Destroy(o);
                }
                else{
                    Debug.LogError("Destroying the experience root is not allowed in " + GetType().ToString() + " [" + GetInstanceID().ToString() + " ]");
                }
            }
            objectList.TrimExcess();
        }
    }
}
