/*
 * Concrete component with an empty body over ValuePlayerPrefsReactorImpl.
 */
using UnityEngine;

public class ValuePlayerPrefsReactor : ValuePlayerPrefsReactorImpl, iCoreBehavior {}
