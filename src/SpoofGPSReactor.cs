/*
 * Concrete component with an empty body over SpoofGPSReactorImpl.
 */
using UnityEngine;

public class SpoofGPSReactor : SpoofGPSReactorImpl, iCoreBehavior {}
