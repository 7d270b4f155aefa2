/*
 * Menu-listed component whose behavior comes entirely from SequenceReactorImpl.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Reactor/Fire/Sequence Reactor")]
public class SequenceReactor : SequenceReactorImpl, iCoreBehavior {}
