using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// FireToControlReactorImpl is a concrete implementation of reactor base with the funcationality of
/// Fire To Control Reactor Behavior
/// </summary>
public abstract class FireToControlReactorImpl : FireReactorBase {
    public List<ControlReactorBase> controls;
    public List<float> values;
	public override void Fire ()
    {
        // Pairs controls and values by index; extra entries in the longer list are ignored.
        for (int i = 0; i < controls.Count && i < values.Count; ++i) {
            controls[i].Control(values[i]);
        }
    }
}
