/*
 * Fire switches renderers on or off from two sources: the explicit enableRenderers and
 * disableRenderers lists, and renderers gathered by matching GameObject names against enablePrefix
 * and disablePrefix across everything under this object's root, inactive ones included. Gathering
 * runs once in Start, or on every Fire when OnFireFindPrefixes is set, and the gathered lists only
 * grow.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// EnableDisableRendererReactorImpl is a concrete implementation of reactor base with the funcationality of
/// Enable Disable Renderer Reactor Behavior
/// </summary>
public abstract class EnableDisableRendererReactorImpl : FireReactorBase {

    public List<string> enablePrefix;
    public List<string> disablePrefix;
    public bool OnFireFindPrefixes;
    public List<Renderer> enableRenderers;
    public List<Renderer> disableRenderers;

    List<Renderer> enableRendererPrefixes;
    List<Renderer> disableRendererPrefixes;
    
    protected EnableDisableRendererReactorImpl(){
        enableRendererPrefixes = new List<Renderer>();
        disableRendererPrefixes = new List<Renderer>();
        enablePrefix = new List<string>();
        disablePrefix = new List<string>();
        enableRenderers = new List<Renderer>();
        disableRenderers = new List<Renderer>();
    }

    #region MonoBehaviors
    /// <summary>
    /// With OnFireFindPrefixes off, renderers created after Start are never matched.
    /// </summary>
    void Start(){
        if(!OnFireFindPrefixes){
            FindPrefixObjects();
        }
    }
    #endregion MonoBehaviors

    #region EnableDisableRenderers
    public override void Fire ()
    {
        if(OnFireFindPrefixes){
            FindPrefixObjects();
        }
        // Prefix matches are applied before the explicit lists, and enabling comes before
        // disabling in each, so the last write wins: a renderer in disableRenderers ends disabled
        // whatever else lists it.
        ActivatePrefixModule();
        EnableRenderersInList(enableRenderers);
        DisableRenderersInList(disableRenderers);
    }
    void EnableRenderersInList(List<Renderer> renList){
        if(renList.Count > 0){
            // Entries are not null-checked, so an unassigned or destroyed renderer here stops the
            // loop with an exception.
            foreach(Renderer r in renList){
                r.enabled = true;
            }
        }
    }
    void DisableRenderersInList(List<Renderer> renList){
        if(renList.Count > 0){
            foreach(Renderer r in renList){
                r.enabled = false;
            }
        }
    }
    #endregion EnableDisableRenderers
	
    #region FindPrefix
    void FindPrefixObjects(){
        //only process if we have something to compare with
        if(enablePrefix.Count > 0 || disablePrefix.Count > 0){
            int counter = 0;
            Renderer[] transformList = gameObject.transform.root.gameObject.GetComponentsInChildren<Renderer>(true);
            //gets the highest count to continue the loop
            if(enablePrefix.Count > disablePrefix.Count){
                // One index walks both prefix lists up to the longer count, and the i < Count
                // guards skip the shorter one. Example: three enable prefixes and one disable
                // prefix run i = 0, 1, 2, checking the disable prefix only at i = 0.
                counter = enablePrefix.Count;
            }
            else{
                counter = disablePrefix.Count;
            }
            
            //check to see if the renderer name starts with one of the prefixes we're looking for, if it does
            //add it to the corresponding collection.
            foreach(Renderer r in transformList){
                for(int i = 0; i < counter; i++){
                    if(i < enablePrefix.Count){
                        // An empty prefix string matches every name.
                        if(r.name.StartsWith(enablePrefix[i])){
                            // A renderer matching several prefixes, or found again on a later
                            // search, is added only once.
                            if(!enableRendererPrefixes.Contains(r)){
                                enableRendererPrefixes.Add(r);
                                Log(GetType().ToString() + " [" + GetInstanceID().ToString() + " ] - Added: " + r.name + " to enableRenList");
                            }
                        }
                    }
                    if(i < disablePrefix.Count){
                        if(r.name.StartsWith(disablePrefix[i])){
                            if(!disableRendererPrefixes.Contains(r)){
                                disableRendererPrefixes.Add(r);
                                Log(GetType().ToString() + " [" + GetInstanceID().ToString() + " ] - Added: " + r.name + " to disableRenList");
                            }
                        }
                    }
                }
            }
        }
    }
    void ActivatePrefixModule(){
        if(enableRendererPrefixes.Count > 0 || disableRendererPrefixes.Count > 0){
            Log(GetType().ToString() + " [" + GetInstanceID().ToString() + " ] - Prefix Module Activated");
            EnableRenderersInList(enableRendererPrefixes);
            DisableRenderersInList(disableRendererPrefixes);
        }
    }
    #endregion FindPrefix
}
