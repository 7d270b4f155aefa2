/*
 * Concrete component with an empty body over DeviceModelReactorImpl.
 */
using UnityEngine;

public class DeviceModelReactor : DeviceModelReactorImpl, iCoreBehavior {}
