/*
 * While enabled, listens for the view element's transition start and, on a transition out, sets
 * the logo to Implode.
 */
using UnityEngine;

public class BitL7LogoTransitionHandler : MonoBehaviour
{
	public ViewElement element;
	public BitL7Logo logo;

	void OnEnable()
	{
		element.on_begin_transition += OnBeginTransition;
	}
	
	void OnDisable()
	{
		element.on_begin_transition -= OnBeginTransition;
	}

	void OnBeginTransition()
	{
		if(element.transition_out == true)
		{
			logo.state = BitL7Logo.State.Implode;
		}
	}
}
