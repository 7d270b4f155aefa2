using UnityEngine;

/// <summary>
/// FireTestReactorImpl is a concrete implementation of reactor base with the funcationality of
/// Fire Test Reactor Behavior
/// </summary>
public abstract class FireTestReactorImpl : FireReactorBase {
    public string fireText;
	public override void Fire ()
    {
        // Only logs the text, which is useful for checking that a trigger fires.
        Log(fireText);
    }
}
