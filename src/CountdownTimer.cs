using UnityEngine;

/// <summary>
/// <para>The behavior script for the Countdown Timer .</para>
/// </summary>
public class CountdownTimer : CountdownTimerImpl, iCoreBehavior {}
