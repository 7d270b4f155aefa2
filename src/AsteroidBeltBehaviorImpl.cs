/*
 * Scatters copies of the given prefabs around this object when it activates, then moves each along
 * a horizontal circle and tumbles it on every update. Activation fills the instances array with
 * each copy's orbit radius, angular speed, phase, height and spin axis, and UpdateBehavior reads
 * that array back each frame. UpdateBehavior does nothing until activation has built the array,
 * and the activated flag stops a later activation from spawning a second set.
 */
using UnityEngine;

public abstract class AsteroidBeltBehaviorImpl : BehaviorBase {
   /// <summary>
   /// Read only once, at activation, to size the instances array.
   /// </summary>
   public int numInstances = 30;
   public UnityEngine.GameObject[] instanceObjs;
   public Vector2 distanceRange = new Vector2(20f, 40f);
   public float verticalOffset = 10f;
   public Vector2 sizeRange = new Vector2(1f, 2f);
   public Vector2 motionSpeedRange = new Vector2(10f, 20f);
   public Vector2 rotationSpeedRange = new Vector2(10f, 20f);

   /// <summary>
   /// Per-copy orbit data, fixed at activation: radius and height stay constant, and speed plus
   /// offset give the angle over time.
   /// </summary>
   private struct instance
   {
      public float radius;
      public float speed;
      public float offset;
      public float vertOffset;
      public Vector3 randAxis;
      public GameObject go;
   }
   instance[] instances;
   private bool activated = false;

   protected override void ActivateBehavior()
   {
      if (!activated)
      {
         base.ActivateBehavior();

         instances = new instance[numInstances];

         for (int i = 0; i < instances.Length; i++)
         {
            float size = UnityEngine.Random.Range(sizeRange.x, sizeRange.y);
            instances[i].radius = UnityEngine.Random.Range(distanceRange.x, distanceRange.y);
            instances[i].speed = UnityEngine.Random.Range(motionSpeedRange.x, motionSpeedRange.y);
            // Phase in radians between 0 and 10, so copies with equal speed start at different
            // points on the circle.
            instances[i].offset = UnityEngine.Random.value * 10f;
            instances[i].vertOffset = UnityEngine.Random.Range(-verticalOffset, verticalOffset);
            instances[i].randAxis = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f));

            // The modulo cycles through the prefabs, so 3 prefabs and 30 instances use each prefab
            // 10 times. An empty instanceObjs makes this line throw.
            instances[i].go = Instantiate(instanceObjs[i % instanceObjs.Length], Vector3.zero, Quaternion.identity) as GameObject;
            instances[i].go.transform.localScale = new Vector3(size, size, size);
            // Parenting makes the localPosition set each update relative to this object, so the
            // belt follows it.
            instances[i].go.transform.parent = gameObject.transform;
         }

         activated = true;
      }
   }

   public override void UpdateBehavior()
   {
      // The loop runs to instances.Length and not to numInstances, so changing numInstances after
      // activation has no effect.
      for (int i = 0; instances != null && i < instances.Length; i++)
      {
         // The angle is speed * time + offset in radians, on the XZ plane at a fixed height. For
         // example, radius 30, speed 10 and offset 0 at time 0 give the position (30, vertOffset,
         // 0).
         Vector3 pos = new Vector3(instances[i].radius * Mathf.Cos(instances[i].speed * Time.time + instances[i].offset), instances[i].vertOffset, instances[i].radius * Mathf.Sin(instances[i].speed * Time.time + instances[i].offset));
         // A new random angle in degrees is drawn for each Rotate call, so the spin is per frame
         // and depends on the frame rate.
         float angle = UnityEngine.Random.Range(rotationSpeedRange.x, rotationSpeedRange.y);

         instances[i].go.transform.localPosition = pos;
         instances[i].go.transform.Rotate(instances[i].randAxis, angle);
      }
   }

}
