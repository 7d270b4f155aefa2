/*
 * Broadcasts messageID to every live ReceiveMessageTriggerImpl in the scene through Unity's
 * SendMessage. When requireResponse is set, a coroutine repeats the broadcast every
 * refreshInterval seconds until MessageReceived gets the same ID. Otherwise it is sent once.
 */
using UnityEngine;
using System.Collections;

public abstract class SendMessageReactorImpl : FireReactorBase {

	public string messageID;
	public bool requireResponse;

	public float refreshInterval = 2.0f;

	bool responseNeeded;

	public override void Fire()
	{
		SendMessageID(messageID);
    }

    void SendMessageID(string id, bool persistent = true)
	{
        if (persistent) {
            // Each Fire starts a new coroutine, and they share one flag, so a single matching
            // reply stops them all.
            responseNeeded = requireResponse;
            StartCoroutine (SendMessageUntil(id));
       } else {
			ReceiveMessageTriggerImpl[] messageReceivers = FindObjectsOfType(typeof(ReceiveMessageTriggerImpl)) as ReceiveMessageTriggerImpl[];
			foreach (ReceiveMessageTriggerImpl receiver in messageReceivers) {
				if (receiver.Alive)
				receiver.gameObject.SendMessage("ReceiveMessage", id, SendMessageOptions.DontRequireReceiver);
			}
       }
    }

    IEnumerator SendMessageUntil(string id)
	{
		do
		{
			ReceiveMessageTriggerImpl [] messageReceivers = FindObjectsOfType(typeof(ReceiveMessageTriggerImpl)) as ReceiveMessageTriggerImpl[];
			foreach (ReceiveMessageTriggerImpl receiver in messageReceivers)	
			{
				if(receiver.Alive)
				receiver.gameObject.SendMessage("ReceiveMessage", id, SendMessageOptions.DontRequireReceiver);
			}
			// The flag is checked only after the wait, so even a one-off send holds the coroutine
			// for refreshInterval seconds.
			yield return new WaitForSeconds(refreshInterval);
		}
		while(responseNeeded);
		
	}

	void MessageReceived(string id)
	{
		if(id == messageID)
		{
			this.responseNeeded = false;
		}
	}
}
