/*
 * Menu-listed component whose behavior comes entirely from OpenWebviewReactorImpl.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Reactor/Fire/Open Webview Reactor")]
public class OpenWebviewReactor : OpenWebviewReactorImpl, iCoreBehavior {}
