/*
 * Concrete component with an empty body over CloneObjectReactorImpl.
 */
using UnityEngine;

public class CloneObjectReactor : CloneObjectReactorImpl, iCoreBehavior {}
