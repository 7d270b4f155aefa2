/*
 * Menu-listed component whose behavior comes entirely from ShareReactorImpl.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Reactor/Fire/Share Reactor")]
public class ShareReactor : ShareReactorImpl, iCoreBehavior {}
