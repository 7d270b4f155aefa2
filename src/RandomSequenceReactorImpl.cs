/*
 * Fires one reactor from fires, chosen at random. With noRepeat, each chosen index is remembered
 * and skipped until every reactor has fired once. The record is then cleared and the cycle starts
 * over.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class RandomSequenceReactorImpl : FireReactorBase {

	public List<FireReactorBase> fires;

	public bool noRepeat = false;

	int index = 0;
    List<int> usedIndex;
	
	protected RandomSequenceReactorImpl()
	{
		this.usedIndex = new List<int>();
		this.fires = new List<FireReactorBase>();

	}
	
	public override void Fire()
	{
		if(this.fires.Count != 0)
		{
			index = Random.Range(0, fires.Count);
			// Redraws until it finds an unused index; without noRepeat the list stays empty, so
			// the first draw is kept.
			while(usedIndex.Contains(index))
			{
				index = Random.Range(0, fires.Count);
			}

			Debug.Log (GetType().ToString() + " [ " + GetInstanceID().ToString() + " ] index: " + index);

			this.fires [index].Fire ();

			if(noRepeat)
			{
				usedIndex.Add(index);
			}

			if(usedIndex.Count == this.fires.Count)
			{
				Debug.Log (GetType().ToString() + " [ " + GetInstanceID().ToString() + " ] All reactors have been fired!");
				usedIndex.Clear();
			}

		}
		else
		{
			Debug.LogError(GetType().ToString() + " [ " + GetInstanceID().ToString() + " ] There is no reactor!");
		}
	}
	
	public override void ResetBehavior()
	{
		base.ResetBehavior();
		this.index = 0;
	}
}
