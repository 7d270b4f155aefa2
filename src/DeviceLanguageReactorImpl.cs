using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// DeviceLanguageReactorImpl is a concrete implementation of reactor base with the funcationality of
/// Device Language Reactor Behavior
/// </summary>
public abstract class DeviceLanguageReactorImpl : FireReactorBase {
    /// <summary>
    /// LanguageBlock Item that has a language, true and false collection of fire reactorbase.
    /// </summary>
    #region LanguageBlock
    [System.Serializable]
    public class LanguageBlock{
        public SystemLanguage language;                     // System language to compare with the device's language.
        public List<FireReactorBase> trueFireReactors = new List<FireReactorBase>();   // List/Collection of FireReactorBase for true condition to Fire
        public List<FireReactorBase> falseFireReactors = new List<FireReactorBase>();  // List/Collection of FireReactorBase for false condition to Fire
    }
    #endregion LanguageBlock

    /// <summary>
    /// List/Collection of language blocks.
    /// </summary>
    public List<LanguageBlock> languageBlocks = new List<LanguageBlock>();
	/// <summary>
	/// Every block is checked on its own, so one device language fires the true list of its
	/// matching blocks and the false lists of all the others.
	/// </summary>
	public override void Fire ()
    {
        CheckDeviceLangauge();
    }
    /// <summary>
    /// Checks the device langauge. 
    /// For every LanguageBlock whose Language corresponds with the return value of Application.systemLanguage
    /// the true reactors are fired, for every other LanguageBlock the false reactors are fired.
    /// </summary>
    void CheckDeviceLangauge(){
        for(int x =0; x<languageBlocks.Count; x++){
            //check the language type in the language block with our system languages.
            if(languageBlocks[x].language == Application.systemLanguage){
                if(languageBlocks[x].trueFireReactors.Count >0){
                    foreach(FireReactorBase t in languageBlocks[x].trueFireReactors){
                        // Entries are not null-checked here, so an empty slot in a list throws.
                        t.Fire();
                        Log("Fired True: " + t.GetType().ToString() + " LanguageBlock: " + languageBlocks[x].language.ToString());
                    }
                }
            }
            else{
                if(languageBlocks[x].falseFireReactors.Count >0){
                    foreach(FireReactorBase f in languageBlocks[x].falseFireReactors){
                        f.Fire();
                        Log("Fired False: " + f.GetType().ToString() + " LanguageBlock: " + languageBlocks[x].language.ToString());
                    }
                }
            }
        }
    }

}
