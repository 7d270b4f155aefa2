/*
 * When fired, passes the configured state string to UIManager.ChangeMenuState, logging an error
 * instead when the string is null or empty.
 */
using UnityEngine;

public abstract class ChangeAppMenuReactorImpl : FireReactorBase
{
    public string state;

    public override void Fire()
    {
        if (string.IsNullOrEmpty(state) == true)
        {
            Debug.LogError("Null state in ChangeAppMenuReactor");
            return;
        }

        UIManager.ChangeMenuState(state);
    }
}
