/*
 * Menu-listed component whose behavior comes entirely from SendMessageReactorImpl.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Reactor/Fire/Send Message Reactor")]
public class SendMessageReactor : SendMessageReactorImpl, iCoreBehavior {}
