/*
 * Concrete component with an empty body over ResetSequenceReactorImpl.
 */
using UnityEngine;

public class ResetSequenceReactor : ResetSequenceReactorImpl, iCoreBehavior {}
