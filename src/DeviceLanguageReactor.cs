/*
 * Concrete component with an empty body over DeviceLanguageReactorImpl.
 */
using UnityEngine;

public class DeviceLanguageReactor : DeviceLanguageReactorImpl, iCoreBehavior {}
