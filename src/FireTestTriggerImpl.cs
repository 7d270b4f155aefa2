/*
 * Draws a "Fire!" button in each OnGUI pass and fires the trigger when it is clicked.
 */
using UnityEngine;

public abstract class FireTestTriggerImpl : FireTriggerBase
{
    protected FireTestTriggerImpl()
    {
    }

    private void OnGUI() 
    {
        var clicked = GUILayout.Button("Fire!");

        if (clicked)
        {
            Fire();
        }
    }
}
