/*
 * Receives message ids, relays each one to every live SendMessageReactorImpl in the scene, and
 * fires when the id equals messageID.
 */
using UnityEngine;

public abstract class ReceiveMessageTriggerImpl : FireTriggerBase
{
    public string messageID;
    
    protected ReceiveMessageTriggerImpl()
    {
    }

    //---------------------------------------------------------------------
    // Send Message Interface
    
    public void ReceiveMessage(string id)
    {
        // The scene search runs on every call. The relay happens for every id, matching or not,
        // and reactors without a MessageReceived method are passed over without error.
        SendMessageReactorImpl[] sendMessageReactors = FindObjectsOfType(typeof(SendMessageReactorImpl)) as SendMessageReactorImpl[];

        foreach (SendMessageReactorImpl sendMessageReactor in sendMessageReactors)
        {
            if (sendMessageReactor.Alive)
            {
                sendMessageReactor.gameObject.SendMessage(
                    "MessageReceived", 
                    id, 
                    SendMessageOptions.DontRequireReceiver);
            }
        }
            
        if (id == messageID)
        {
            Fire();
        }
    }
}
