/*
 * Concrete behavior tree that adds nothing to BehaviorTreeBase.
 */
using UnityEngine;
using Newtonsoft.Json;

public class BehaviorTree : BehaviorTreeBase 
{
	public BehaviorTree () 
    {
	}
}
