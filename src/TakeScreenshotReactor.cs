/*
 * Menu-listed component whose behavior comes entirely from TakeScreenshotReactorImpl.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Reactor/Fire/Take Screenshot Reactor")]
public class TakeScreenshotReactor : TakeScreenshotReactorImpl, iCoreBehavior {}
