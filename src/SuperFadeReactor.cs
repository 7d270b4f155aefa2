/*
 * Concrete component with an empty body over SuperFadeReactorImpl.
 */
using UnityEngine;

public class SuperFadeReactor : SuperFadeReactorImpl, iCoreBehavior {}
