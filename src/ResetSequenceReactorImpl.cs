/*
 * When fired, resets each listed sequence reactor so that its next fire starts from its first
 * reactor.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class ResetSequenceReactorImpl : FireReactorBase {

	public List<SequenceReactorImpl> sequences;
	
	public override void Fire()
	{
		foreach(SequenceReactorImpl reactor in this.sequences)
		{
			reactor.ResetBehavior();
		}
	}
}
