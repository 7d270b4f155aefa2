/*
 * When fired, hands elements to ExperienceUI as the experience view.
 */
using UnityEngine;

public abstract class ShowUIReactorImpl : FireReactorBase {

	public GameObject[] elements;
	
	public override void Fire()
	{
		ExperienceUI.SetExperienceView(elements);
	}
}
