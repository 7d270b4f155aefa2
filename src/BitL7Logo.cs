/*
 * Animates one particle per mesh vertex through a state machine: Burst throws particles out from
 * the origin, FormMesh draws them onto shuffled vertex positions, Control holds them there while
 * gyroscope rotation knocks random runs loose, and Implode shrinks and fades them toward the
 * centre. Each Update reads the particles, applies alpha flicker and the current state's step,
 * then writes them back. last_state takes the state held at the start of the frame, so a change
 * made mid-frame counts as new on the next frame.
 */
using UnityEngine;

public class BitL7Logo : MonoBehaviour
{
	public AudioClip burstSound;
	public AudioClip formSound;
	public UIPanel outline;

	public enum State
	{
		Burst,
		FormMesh,
		Control,
		Implode,
	}
	public State state;
	State last_state = State.Implode;
	float state_start;

	Vector3[] positions;
	Vector3[] velocities;
	/// <summary>
	/// Per particle: x is current alpha, y the alpha it is moving to, z the seconds left to get
	/// there.
	/// </summary>
	Vector3[] alphas;
	float[] sizes;
	ParticleSystem.Particle[] particles;
	Gyroscope gyro;

	void Awake()
	{
		GenerateParticles();
		state_start = Time.time;
		gyro = Input.gyro;
	}

	void OnEnable()
	{
		gyro.enabled = true;
	}

	void OnDisable()
	{
		gyro.enabled = false;
	}

	void GenerateParticles()
	{
		Mesh mesh = GetComponent<MeshFilter>().mesh;
		Vector3[] vertices = mesh.vertices;

		positions = new Vector3[vertices.Length];
		velocities = new Vector3[vertices.Length];
		alphas = new Vector3[vertices.Length];
		sizes = new float[vertices.Length];
		particles = new ParticleSystem.Particle[vertices.Length];

		for(int i = 0; i != vertices.Length; ++i)
		{
			positions[i] = vertices[i];
			// Burst velocity points away from the origin along the vertex, scaled by 3 and a
			// random 0.75 to 1.25.
			velocities[i] = vertices[i] * 3.0f * Random.Range(0.75f, 1.25f);
			alphas[i] = new Vector3(Random.value, Random.Range(0.01f, 0.5f), Random.value);
			sizes[i] = Random.Range(30, 50);

			particles[i].startLifetime = float.PositiveInfinity;
			particles[i].lifetime = float.PositiveInfinity;
			particles[i].position = Vector3.zero;
			particles[i].size = 0;
			particles[i].color = new Color(1,1,1, alphas[i].x);
		}

		// shuffle positions array
		for(int i = positions.Length - 1; i > 0; --i)
		{
			int n = Random.Range(0, i);
			Vector3 t = positions[i];
			positions[i] = positions[n];
			positions[n] = t;
		}

		particleSystem.SetParticles(particles, particles.Length);
	}

	void Update()
	{
		var prevState = state;

		// Resets the timer that every state's timing is measured from.
		if(state != last_state)
			state_start = Time.time;

		particleSystem.GetParticles(particles);

		// update alpha values
		if(state != State.Implode)
			UpdateRandomBitColors();

		// fade out outline
		if(state != State.Control)
			outline.alpha = Mathf.MoveTowards(outline.alpha, 0, Time.deltaTime * 4);

		switch(state)
		{
		case State.Burst:
			UpdateBurst();
			break;
		case State.FormMesh:
			UpdateFormMesh();
			break;
		case State.Control:
			UpdateGyroControl();
			break;
		case State.Implode:
			UpdateImplode();
			break;
		}

		particleSystem.SetParticles(particles, particles.Length);

		last_state = prevState;
	}

	/// <summary>
	/// Moves value linearly so it reaches target as duration runs out, e.g. 0 to 1 with duration 1
	/// and frames of 0.25 s gives 0.333, then 0.667; returns true once equal.
	/// </summary>
	bool LerpToTarget(ref float value, float target, ref float duration)
	{
		if(value != target)
		{
			duration -= Time.deltaTime;

			if(duration > 0)
			{
				bool less_than = value < target;
				value += (target - value) * (Time.deltaTime / duration);

				// Snaps to target if the step overshot it.
				if(less_than ^ (value < target))
					value = target;
			}
			else
			{
				value = target;
			}
		}

		return value == target;
	}
	
	void UpdateRandomBitColors()
	{
		for(int i = 0; i != particles.Length; ++i)
		{
			if(LerpToTarget(ref alphas[i].x, alphas[i].y, ref alphas[i].z))
			{
				// After reaching a target, picks a new one and a one-second duration, so alphas
				// keep flickering.
				alphas[i].y = Random.value;
				alphas[i].z = 1;
			}
			particles[i].color = new Color(1, 1, 1, alphas[i].x);
		}
	}

	void UpdateBurst()
	{
		if(last_state != State.Burst)
		{
			for(int i = 0; i != particles.Length; ++i)
			{
				particles[i].position = Vector3.zero;
				particles[i].velocity = velocities[i];
			}

			audio.PlayOneShot(burstSound);
		}

		float t = (Time.time - state_start) / 0.5f;

		for(int i = 0; i != particles.Length; ++i)
			particles[i].size = Mathf.Lerp(27.5f, sizes[i], t);

		// Size growth finishes after 0.5 s; the burst runs a full second before forming.
		if(Time.time - state_start > 1.0f)
			state = State.FormMesh;
	}

	void UpdateFormMesh()
	{
		if(last_state != State.FormMesh)
			audio.PlayOneShot(formSound);

		float t = (Time.time - state_start) / 1.5f;

		for(int i = 0; i != particles.Length; ++i)
		{
			// Because t grows and the lerp starts from the current position, particles converge
			// and land exactly on target once t reaches 1.
			particles[i].position = Vector3.Lerp(particles[i].position, positions[i], t);
			particles[i].velocity *= 0.97f;
		}

		if(Time.time - state_start > 1.5f)
			state = State.Control;
	}

	void UpdateGyroControl()
	{
		for(int i = 0; i != particles.Length; ++i)
		{
            float distance = (particles[i].position - positions[i]).magnitude;

            // Far particles return faster: distance 0 gives 140, 260 gives about 293, 700 or more
            // gives 670 units per second.
            float speed = 70.0f + (1.0f - Mathf.Clamp01(distance / 260.0f)) * 70.0f + Mathf.Clamp01(distance / 700.0f) * 600.0f;

			particles[i].position = Vector3.MoveTowards(particles[i].position, positions[i], speed * Time.deltaTime);
			particles[i].velocity *= 0.97f;
		}

        Vector3 rotation = gyro.rotationRateUnbiased;

        if(rotation.magnitude > 0.2f)
        {
            int start = Random.Range(0, positions.Length);
            // The run covers a quarter to three quarters of the particles and wraps past the end.
            int end = start + Random.Range(positions.Length / 4, positions.Length * 3 / 4);
            
            for(int i = start; i != end; ++i)
            {
                int t = i % positions.Length;
                particles[t].velocity += new Vector3(-rotation.y * Random.value, -rotation.x * Random.value) * 50.0f;
            }

            outline.alpha = Mathf.MoveTowards(outline.alpha, 0, Time.deltaTime * 2.0f);
        }
        else
        {
            outline.alpha = Mathf.MoveTowards(outline.alpha, 1, Time.deltaTime * 0.25f);
        }
	}

	void UpdateImplode()
	{
		// Over 2 s x reaches zero, y does so in 1 s, and size and alpha reach zero in 0.5 s;
		// afterward nothing changes.
		float t = (Time.time - state_start) / 2.0f;
		if(t > 1)
			return;

		float XY = t * 2.0f;
		float Sa = t * 4.0f;
		for(int i = 0; i != particles.Length; ++i)
		{
			var position = particles[i].position;
			position.x = Mathf.Lerp(position.x, 0.0f, t);
			position.y = Mathf.Lerp(position.y, 0.0f, XY);
			particles[i].position = position;
			particles[i].size = Mathf.Lerp(sizes[i], 0.0f, Sa);
			particles[i].color = new Color(1, 1, 1, Mathf.Lerp(alphas[i].x, 0, Sa));
		}
	}
}
