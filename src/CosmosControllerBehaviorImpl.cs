/*
 * Cross-fades a stack of level objects by a distance, either between two image targets or between
 * the camera and one target. Each update, linStep normalizes the distance to 0..1, a power curve
 * shapes it, and the result is split into equal bands, one per level. transitionLevel turns each
 * level's fade into material _Fader values, ellipse widths, light intensity, particle tint alpha,
 * audio volume and uniform scale. When allowLocking is set, holding the left mouse button freezes
 * the current mix.
 */
using UnityEngine;

public abstract class CosmosControllerBehaviorImpl : BehaviorBase {
   public GameObject[] levels;
   public GameObject imageTarget1;
   public GameObject imageTarget2;
   public GameObject arCamera;
   public bool use2targets = false;
   public float maxDistance = 100.0f;
   public float transitionOffset = 0.0f;
   public float transitionBounds = 0.25f;
   public float transitionOverlap = 0.075f;
   public float transitionFalloff = 1.0f;
   public bool allowLocking = true;

   /// <summary>
   /// Maps fadeAmount 0..1 onto _Fader, rising 0→1 or falling 1→0, linearly or smoothstepped.
   /// Materials without _Fader are left alone.
   /// </summary>
   private void fader(Component comp, float fadeAmount, bool fadeIn = true, bool smooth = false)
   {
	if (comp.renderer.material.HasProperty("_Fader"))
      {
         int start = fadeIn ? 0 : 1;
         int end = fadeIn ? 1 : 0;
         float fader = 1.0f;

         if (smooth)
         {
            fader = Mathf.SmoothStep(start, end, fadeAmount);
         }
         else
         {
            fader = Mathf.Lerp(start, end, fadeAmount);
         }

         comp.renderer.material.SetFloat("_Fader", fader);
      }
   }

   /// <summary>
   /// Clamped linear ramp, for example linStep(0, 100, 25) = 0.25. When max &lt;= min the ramp is
   /// reversed: 1 below min, 0 above max, falling in between.
   /// </summary>
   private float linStep(float min, float max, float value)
   {
      if (max > min)
      {
         if (value < min) return 0.0f;
         else if (value > max) return 1.0f;
         else return Mathf.Clamp01((value - min) / (max - min));
      }
      else // handle case where max <= min by reversing order.
      {
         if (value < min) return 1.0f;
         else if (value > max) return 0.0f;
         else return Mathf.Clamp01((min - value) / (min - max));
      }
   }

   private void transitionLevel(float targetDist)
   {
      // With transitionOffset 0, maxDistance 100 and a distance of 25, step is 0.25. Falloff 1
      // leaves it unchanged, and values above 1 push more of the range toward the first levels.
      float step = linStep(transitionOffset, maxDistance + transitionOffset, targetDist);
      float input = Mathf.Pow(step, transitionFalloff);
      // Band width per level: 0.25 for 4 levels.
      float count = 1.0f / levels.Length;
      float fade = 0.0f;
      // The float counter lets the band maths run without casts. It is cast to int only for
      // indexing.
      for (float i = 0.0f; i < levels.Length; i++)
      {
         if (i == 0)
         {
            // The first level fades out across the late part of its band plus the overlap. With
            // count 0.25, bounds 0.25 and overlap 0.075, it fades out over 0.1875..0.325.
            fade = 1.0f - linStep((i * count) + ((1.0f - transitionBounds) * count), ((i + 1.0f) * count) + transitionOverlap, input);
         }
         else if (i == levels.Length - 1)
         {
            // The last level only fades in. For 4 levels it ramps over 0.675..0.8125 and stays at
            // 1 beyond.
            fade = linStep((i * count) - transitionOverlap, (i * count) + (transitionBounds * count), input);
         }
         else
         {
            // Fade-in minus fade-out. For level 1 of 4, it rises over 0.175..0.3125 and falls over
            // 0.4375..0.575.
            fade = linStep((i * count) - transitionOverlap, (i * count) + (transitionBounds * count), input) - linStep((i * count) + ((1.0f - transitionBounds) * count), ((i + 1.0f) * count) + transitionOverlap, input);
         }

         MeshRenderer[] mrs = levels[(int)i].GetComponentsInChildren<MeshRenderer>();
         foreach (MeshRenderer m in mrs)
         {
            for (int j = 0; j < m.materials.Length; j++)
            {
               if (m.materials[j].HasProperty("_Fader"))
               {
                  m.materials[j].SetFloat("_Fader", fade);
               }
            }
         }

         CreateEllipseBehaviorImpl[] lrs = levels[(int)i].GetComponentsInChildren<CreateEllipseBehaviorImpl>();
         foreach (CreateEllipseBehaviorImpl l in lrs)
         {
            l.setWidth(fade);
         }

         Light[] lts = levels[(int)i].GetComponentsInChildren<Light>();
         foreach (Light l in lts)
         {
            l.intensity = fade;
         }

         ParticleSystem[] prts = levels[(int)i].GetComponentsInChildren<ParticleSystem>();
         foreach (ParticleSystem p in prts)
         {
            if (p.renderer.material.HasProperty("_TintColor"))
            {
               Color temp = p.renderer.material.GetColor("_TintColor");
               temp.a = 0.5f * fade;
               p.renderer.material.SetColor("_TintColor", temp);
            }
         }

         AudioSource[] auds = levels[(int)i].GetComponentsInChildren<AudioSource>();
         foreach (AudioSource a in auds)
         {
            a.volume = fade;
         }
         // Scale follows fade, so a fully faded level shrinks to nothing.
         levels[(int)i].transform.localScale = new Vector3(fade, fade, fade);
      }

      // Plays this object's own audio near the end of each band. With count 0.25 that is when
      // input mod 0.25 exceeds 0.2, and not once input reaches 1.
      if (input < 1.0f && input % count > count - 0.05f && !audio.isPlaying)
      {
         audio.Play();
      }
   }

   public override void UpdateBehavior()
   {
      float targetDist = 0.0f;
      if (use2targets == true)
      {
         targetDist = Vector3.Distance(imageTarget1.transform.position, imageTarget2.transform.position);
      }
      else
      {
         targetDist = Vector3.Distance(arCamera.transform.position, imageTarget1.transform.position);
      }

      // Locking skips the transition while the left button is held, so every level keeps its last
      // fade.
      if (!allowLocking)
      {
         transitionLevel(targetDist);
      }
      else if (Input.GetMouseButton(0) == false)
      {
         transitionLevel(targetDist);
      }
   }
}
