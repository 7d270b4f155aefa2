/*
 * Concrete component with an empty body over ValueGUIReactorImpl.
 */
using UnityEngine;

public class ValueGUIReactor : ValueGUIReactorImpl, iCoreBehavior {}
