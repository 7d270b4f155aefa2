/*
 * On activation, pushes configured values into each planet's child objects and into the asteroid
 * belt component. Planet i takes distances[i], scales[i] and speeds[i], each multiplied by its
 * global multiplier, so each array must be at least as long as planets. Children are found by the
 * paths "orbit", "orbit/body" and "path", and must exist.
 */
using UnityEngine;

public abstract class SolarSystemSetupBehaviorImpl : BehaviorBase {
   public GameObject[] planets;
   public float[] distances;
   public float[] scales;
   public float[] speeds;
   public GameObject asteroids;
   public float distMult = 1.0f;
   public float scaleMult = 1.0f;
   public float speedMult = 1.0f;
   public int numPathPoints = 60;
   public float pathWidth = 0.2f;
   public bool pathsAreCircles = true;
   public int numAsteroids = 30;
   public Vector2 asteroidDistRange = new Vector2(20f, 40f);
   public float asteroidVertOffset = 10f;
   public Vector2 asteroidSizeRange = new Vector2(1f, 2f);
   public Vector2 asteroidMotionSpeedRange = new Vector2(10f, 20f);
   public Vector2 asteroidRotationSpeedRange = new Vector2(10f, 20f);

   protected override void ActivateBehavior()
   {
      base.ActivateBehavior();

      for (int i = 0; i < planets.Length; i++)
      {
         Transform orbit = planets[i].transform.Find("orbit");
         // The orbit child's streamer speed sets how fast the body circles.
         orbit.GetComponent<FunctionValueStreamerBehaviorImpl>().speed = speedMult * speeds[i];

         Transform body = planets[i].transform.Find("orbit/body");
         float scaleVal = scaleMult * scales[i];
         // The body is pushed out along local z by the same distance used for the path radius.
         // With distMult 2 and distance 10, both are 20, so the body sits on its drawn path.
         body.localPosition = new Vector3(0f, 0f, distMult * distances[i]);
         body.localScale = new Vector3(scaleVal, scaleVal, scaleVal);

         Transform path = planets[i].transform.Find("path");
         path.GetComponent<CreateEllipseBehaviorImpl>().majorRadius = distMult * distances[i];
         path.GetComponent<CreateEllipseBehaviorImpl>().numSegments = numPathPoints;
         path.GetComponent<CreateEllipseBehaviorImpl>().width = pathWidth;
         path.GetComponent<CreateEllipseBehaviorImpl>().isCircle = pathsAreCircles;
      }

      // Unity's bool check skips a missing or destroyed object. The belt reads count, distance,
      // height, size and motion ranges only at its own activation, so those take effect only if
      // set before it activates. Its rotation range is read every update.
      if (asteroids)
      {
         asteroids.GetComponent<AsteroidBeltBehaviorImpl>().numInstances = numAsteroids;
         asteroids.GetComponent<AsteroidBeltBehaviorImpl>().distanceRange = asteroidDistRange;
         asteroids.GetComponent<AsteroidBeltBehaviorImpl>().verticalOffset = asteroidVertOffset;
         asteroids.GetComponent<AsteroidBeltBehaviorImpl>().sizeRange = asteroidSizeRange;
         asteroids.GetComponent<AsteroidBeltBehaviorImpl>().motionSpeedRange = asteroidMotionSpeedRange;
         asteroids.GetComponent<AsteroidBeltBehaviorImpl>().rotationSpeedRange = asteroidRotationSpeedRange;
      }
   }
}
