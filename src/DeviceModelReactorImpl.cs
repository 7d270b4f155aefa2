using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// DeviceModelReactorImpl is a concrete implementation of reactor base with the funcationality of
/// Device Model Reactor tha checks to device model against a true or false value.
/// It can be useful to apply setting based on different devices.
/// </summary>
public abstract class DeviceModelReactorImpl : FireReactorBase {
    //DeviceModel References
    //Model list here: http://theiphonewiki.com/wiki/Models
    public enum StringCheckType{StartWith, Contains, Exact, EndsWith};
    public StringCheckType checkMethod = StringCheckType.Exact;
    public string desiredModel;
    public List<FireReactorBase> trueFireReactors = new List<FireReactorBase>();
    public List<FireReactorBase> falseFireReactors = new List<FireReactorBase>();
	public override void Fire ()
    {
        FireAllReactors();
    }

    #region CheckDeviceModel
    /// <summary>
    /// The Exact and Contains checks are ordinal. StartsWith and EndsWith use the current culture,
    /// and all four are case-sensitive.
    /// </summary>
    bool CheckDeviceModel(){
        string currentDevice = SystemInfo.deviceModel;
        Log("Device Model: " + currentDevice);
        switch(checkMethod){
        case StringCheckType.Contains:
            if(currentDevice.Contains(desiredModel)){
                return true;
            }
            break;
        case StringCheckType.EndsWith:
            if(currentDevice.EndsWith(desiredModel)){
                return true;
            }
            break;
        case StringCheckType.Exact:
            if(currentDevice == desiredModel){
                return true;
            }
            break;
        case StringCheckType.StartWith:
            if(currentDevice.StartsWith(desiredModel)){
                return true;
            }
            break;
        default:
            break;
        }
        return false;
    }
    #endregion CheckDeviceModel

    #region FireAllReactors
    /// <summary>
    /// Exactly one of the two lists fires on each Fire, and null entries are skipped.
    /// </summary>
    void FireAllReactors(){
        // Check which device we are on and Fire all the reactors assigned to this device.
        if(CheckDeviceModel())
        {
            for(int x = 0; x<trueFireReactors.Count; x++){
                if(trueFireReactors[x] != null){
                    trueFireReactors[x].Fire();
                }
            }   
        }
        // Otherwise fire all the reactors assigned to the other device.
        else
        {
            for(int v = 0; v<falseFireReactors.Count; v++){
                if(falseFireReactors[v] != null){
                    falseFireReactors[v].Fire();
                }
            }
        }

    }
    #endregion FireAllReactors
}
