/*
 * Concrete component with an empty body over RandomSequenceReactorImpl.
 */
using UnityEngine;

public class RandomSequenceReactor : RandomSequenceReactorImpl, iCoreBehavior {}
