/*
 * Menu-listed component whose behavior comes entirely from WeatherReactorImpl.
 */
using UnityEngine;

[AddComponentMenu("Galdarix Behaviors/Reactor/Fire/Weather Reactor")]
public class WeatherReactor : WeatherReactorImpl, iCoreBehavior {}
