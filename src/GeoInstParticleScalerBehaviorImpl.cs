/*
 * Moves a particle system's particles between this object's position and the vertex layout of
 * another mesh, according to this object's x scale. On activation a coroutine copies the mesh
 * vertices, shifted by offset, into parsPos, yielding whenever it has spent more than 5 ms in one
 * frame. Once all vertices are copied, it allocates the particle buffer and sets ready. Updates do
 * nothing until then, and only act while the x scale is strictly between 0 and 1.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class GeoInstParticleScalerBehaviorImpl : BehaviorBase {
   public GameObject ptPosObj;
   public Vector3 offset;

   private List<Vector3> parsPos;
   private ParticleSystem.Particle[] particles;
   bool ready;

   protected GeoInstParticleScalerBehaviorImpl()
   {
      parsPos = new List<Vector3>();
      offset = new Vector3(0f, 0f, 0f);
   }

   protected override void ActivateBehavior()
   {
      base.ActivateBehavior();

      StartCoroutine(GetMeshVerts());
   }

   IEnumerator GetMeshVerts()
   {
      Mesh mesh = ptPosObj.GetComponent<MeshFilter>().mesh;

      const float maxTimeDelta = 0.005f;
      float startTime = Time.realtimeSinceStartup;

      var vertices = mesh.vertices;
      parsPos.Capacity = vertices.Length;
      for (var i = 0; i < vertices.Length; ++i)
      {
         parsPos.Add(vertices[i] + offset);
         if (Time.realtimeSinceStartup - startTime > maxTimeDelta)
         {
            yield return null;
            startTime = Time.realtimeSinceStartup;
         }
      }

      particles = new ParticleSystem.Particle[vertices.Length];
      ready = true;
   }

   public override void UpdateBehavior()
   {
      if (!ready || particleSystem.particleCount == 0) return;

      if (transform.localScale.x > 0.0f && transform.localScale.x < 1.0f)
      {
         int pN = particleSystem.GetParticles(particles);
         Vector3 pos = transform.position;
         float scale = transform.localScale.x;
         for (int i = 0; i < pN; i++)
         {
            // Particle i goes to vertex i. Scale 0.5 places it halfway between the object's
            // position and that vertex's offset from it. pN cannot exceed the buffer size, which
            // equals the vertex count, so parsPos[i] is in range.
            Vector3 v = Vector3.Lerp(pos, parsPos[i] + pos, (scale));
            particles[i].position = v;
         }
         particleSystem.SetParticles(particles, pN);
      }
   }
}
