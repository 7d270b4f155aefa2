/*
 * Drives one float shader property with Perlin noise, gated by a second noise stream: while the
 * trigger noise is below threshold the property holds baseValue, otherwise it follows the value
 * noise over time.
 */
using UnityEngine;

public abstract class ShaderParamActivityBehaviorImpl : BehaviorBase {
   public string shaderParameter = string.Empty;
   public float offset = 0.0f;
   public float speed = 1.0f;
   public float threshold = 0.5f;
   public float triggerOffset = 0.0f;
   public float triggerSpeed = 1.0f;
   public float baseValue = 0.25f;

   protected override void ActivateBehavior()
   {
      base.ActivateBehavior();
   }

   public override void UpdateBehavior()
   {
      float trigger = Mathf.PerlinNoise(triggerOffset, (triggerSpeed * Time.time));
      float value = (trigger < threshold) ? baseValue : Mathf.PerlinNoise(offset, (speed * Time.time));

      renderer.material.SetFloat(shaderParameter, value);
   }
}
