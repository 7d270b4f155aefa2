using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Builds a spiral galaxy out of particle systems and rotates it around its up vector.
/// </summary>
public abstract class SpiralGalaxyBehaviorImpl : BehaviorBase
{
    public int numArms = 5;					//How many arms the galaxy has
	public int numArmPars = 50;				//How many particles in each arm
    public float particleSeparation = 0.1f;	//How much distance between each particle
    public float turnDistance = 2f;			//How much turn distance there is
    public float verticalTurnDistance;	//How much how vertical turn distance there is
    public float originOffset;			//Galaxy offset from origin (non-move component)
	public float rotationSpeed = 3f;			

    public Vector2 cloudsDistSizeRange = new Vector2(2f, 8f);
    public Vector2 cloudsDistWidthRange = new Vector2(0.65f, 1f);
    public Material cloudMaterial;
    public Gradient cloudColors;

	public Vector2 strandsDistSizeRange = new Vector2(0.25f, 0.75f);
    public Vector2 strandsDistWidthRange = new Vector2(0.3f, 0.35f);
    public Vector2 strandsDensityRange = new Vector2(15f, 30f); 
    public Material strandMaterial;
    public Gradient strandColors;

    public Vector2 starsDistWidthRange = new Vector2(0.25f, 1.5f);
    public Vector2 starsDistNumRange = new Vector2(6f, 14f);
    public Vector2 starsSizeRange = new Vector2(0.05f, 0.1f);
    public Material starMaterial;
    public Gradient starColors;

	private List<Vector3> baseParsPos		= new List<Vector3>();	//Base particles position (used to generate other components)
	private List<Vector3> strandsParsPos 	= new List<Vector3>();	//List of positions for every strand paticle
	private List<Vector3> starsParsPos 		= new List<Vector3>();	//List of positions for every star paticle
	
	private GameObject galaxyClouds;					//Cloud components of the galaxy, based on the base particles
	private GameObject galaxyStrands;					//Strand components of the galaxy, based on the base particles
	private GameObject galaxyStars;						//Star components of the galaxy, based on the base particles

	private ParticleSystem.Particle[] particles;
	
	const float lifespan = 10000;

	private bool activated = false;

    /// <summary>
    /// Activate this instance.
    /// </summary>
    override protected void ActivateBehavior()
    {
        // Generation runs once; activating again must not add a second set of points and particle
        // systems.
        if (!activated)
        {
            base.ActivateBehavior();

            // The points must be made first: clouds, strands and stars are all built from
            // baseParsPos, and the shared buffer is sized there.
            generatePoints();
            generateClouds();
            generateStrands();
            generateStars();

            activated = true;
        }
    }

    /// <summary>
    /// Update the behavior.
    /// </summary>
    public override void UpdateBehavior()
    {
	    //Rotate the galaxy
	    transform.Rotate(-rotationSpeed*Vector3.up*Time.deltaTime);

	    //Update components
	    scaleParSystem(galaxyClouds.particleSystem, baseParsPos);
	    scaleParSystem(galaxyStrands.particleSystem, strandsParsPos);
	    scaleParSystem(galaxyStars.particleSystem, starsParsPos);
    }
	
	/// <summary>
	/// Instantiate galaxy points
	/// </summary>
	private void generatePoints(){
		// Arms are spread evenly around the full circle; with the default 5 arms each is rotated
		// 2π/5 ≈ 1.257 rad (72°) from the last.
		float offsetAngle = 2.0f * Mathf.PI/numArms;		//Angle offset between arms

	    // Points are added arm by arm, so index i belongs to arm i / numArmPars at step i %
	    // numArmPars; the fraction sums in the generate methods rely on this order.
	    for(int arm = 0; arm < numArms ; arm++){
	        float rho = 0;
	        float angle = 0;
	
	        float armOffsetAngle = arm*offsetAngle;
	
	        for(int i = 0; i < numArmPars; i++ ){
	            // Archimedean spiral: the radius grows linearly with the angle. With the defaults,
	            // step 10 has angle 1.0 and rho = originOffset + 2.
	            rho = originOffset + turnDistance * angle;
	            Vector3 parPosition = Vector3.zero;
	            
	            parPosition.x += rho*Mathf.Cos(angle);
	            parPosition.z += rho*Mathf.Sin(angle);
	        
	            // Rotates the spiral point about the Y axis by this arm's offset angle, so every
	            // arm is the same curve turned around the circle.
	            float x = parPosition.x*Mathf.Cos(armOffsetAngle) + 
	                        parPosition.z*Mathf.Sin(armOffsetAngle);
	            float z = -parPosition.x*Mathf.Sin(armOffsetAngle) + 
	                        parPosition.z*Mathf.Cos(armOffsetAngle);
	
	            parPosition.x = x;
	            parPosition.z = z;
	            // Lifts each step by verticalTurnDistance, so the arm climbs into a helix when
	            // that field is non-zero.
	            parPosition.y = parPosition.y + i*verticalTurnDistance;
	
	            baseParsPos.Add(parPosition);
	
	            //Increment angle to match separation
	            angle += particleSeparation;
	        }
	    }
	    // One shared read/write buffer sized for the largest system, which is the stars: every
	    // base point can emit up to starsDistNumRange.y stars. Defaults give 5 * 50 * 14 = 3500
	    // entries.
	    particles = new ParticleSystem.Particle[numArms*numArmPars*(int)starsDistNumRange.y]; 
	}
		
	/// <summary>
	/// Create new galaxy particle system
	/// </summary>
	/// <param name="name">Companent name</param>
	/// <param name="mat">Component material</param>
	private GameObject createGalaxySystem(string name, Material mat){
		GameObject component = new GameObject(name);
		component.AddComponent<ParticleSystem>();

        // Emission is turned off so that the only particles are the ones emitted by hand below,
        // one per stored position.
        component.particleSystem.loop = false;
        component.particleSystem.emissionRate = 0;
        component.renderer.material = mat;
		
		return component; 
	}
	
	/// <summary>
	/// Scales the particle system created from the create system.
	/// </summary>
	/// <param name="parSys">Particles to modified</param>
	/// <param name="parsPos">Base points of reference</param>
	private void scaleParSystem(ParticleSystem parSys, List<Vector3> parsPos){
				
		parSys.GetParticles(particles);
		// Positions are rebuilt every frame from the stored base points instead of being moved, so
		// the galaxy keeps its shape at any marker scale.
		Vector3 center = transform.localPosition; 
		// Needs a parent transform; only the x scale is read, so uniform scaling is assumed.
		float scale = transform.parent.localScale.x;	//Get the scaling of the galaxy due to marker
		
		// Particle i is matched to parsPos[i], which holds only while particles are read back in
		// the order they were emitted.
		for(int i=0; i < parSys.particleCount; i++){
			// Lerp with t = scale puts each point at center + scale * offset; a scale of 0.5 draws
			// every point at half its distance from the center.
			Vector3 point = Vector3.Lerp(center, parsPos[i]+center, scale);
			
			particles[i].position = point;
		}
		
        parSys.SetParticles(particles, parSys.particleCount);
	}
	
	/// <summary>
	/// Generate clouds
	/// </summary>
	private void generateClouds(){			
		galaxyClouds = createGalaxySystem("galaxy_clouds", cloudMaterial);
		galaxyClouds.transform.parent = base.gameObject.transform;
		
		for(int i = 0; i < baseParsPos.Count; i++){	
			// 0 at the start of an arm, rising toward 1 at its last point; with 50 points per arm,
			// point 60 gives 10 / 50 = 0.2.
			float fraction = ((float)i%numArmPars)/numArmPars;	//The fraction of the arm complete (0,1]	
        	float size = Random.Range(cloudsDistSizeRange.x,cloudsDistSizeRange.y)*
				Mathf.Lerp(cloudsDistWidthRange.y,cloudsDistWidthRange.x, fraction);
			Color parColor = cloudColors.Evaluate(fraction);
			
        	// The long lifespan keeps the emitted particles alive for the whole scene, since
        	// nothing ever emits them again.
        	galaxyClouds.particleSystem.Emit(baseParsPos[i], Vector3.zero, size, lifespan, (Color32)parColor);
		}
	}
	
	/// <summary>
	/// Generate strands of gas between armatures / base points
	/// </summary>
	private void generateStrands(){
		galaxyStrands = createGalaxySystem("galaxy_strands", strandMaterial);		
		galaxyStrands.transform.parent = base.gameObject.transform;
		
		// Steps in pairs and fills gas between point i and i + 1; stopping at i + 1 < Count keeps
		// the second index in range for an odd count.
		for(int i = 0; i + 1 < baseParsPos.Count; i+=2){			
			float fraction = ((float)i%numArmPars)/numArmPars;	//The fraction of the arm complete (0,1]	
			
			
			float width 	= 				Mathf.Lerp(strandsDistWidthRange.y, strandsDistWidthRange.x, fraction);
        	float density 	= Random.Range(strandsDensityRange.x,strandsDensityRange.y);
			
			// The random density is a float, so k runs up to its ceiling: 15.3 gives 16 particles.
			for(int k=0; k < density; k++){
				Vector3 position = 			Vector3.Lerp(baseParsPos[i], baseParsPos[i+1], k/density) 
											+ width * Random.onUnitSphere;
				
				// Strand size drops to zero at the arm tip because of the (1 - fraction) factor.
				float distance 	= Random.Range(strandsDistSizeRange.x, strandsDistSizeRange.y) * (1-fraction);
				Color parColor 	= strandColors.Evaluate(Random.value);
				
				strandsParsPos.Add(position);
	        	galaxyStrands.particleSystem.Emit(position, Vector3.zero, distance, lifespan, (Color32)parColor); 
			}
		}
	}
		
	/// <summary>
	/// Generate stars around base points
	/// </summary>
	private void generateStars(){	
		galaxyStars = createGalaxySystem("galaxy_stars", starMaterial);
        galaxyStars.transform.parent = base.gameObject.transform;

        for (int i = 0; i < baseParsPos.Count; i++)
        {
            float fraction = ((float)i % numArmPars) / numArmPars;	//The fraction of the arm complete (0,1]	
		
			float distance = Mathf.Lerp(starsDistWidthRange.y, starsDistWidthRange.x, fraction);
        	// Star count falls along the arm from starsDistNumRange.y to .x; this local hides the
        	// shared buffer field of the same name.
        	float particles = Mathf.Lerp(starsDistNumRange.y, starsDistNumRange.x, fraction);
				
			for(int k=0; k < particles; k++){
				Vector3 position = baseParsPos[i] + distance*Random.onUnitSphere;
				
				float size = Random.Range(starsSizeRange.x, starsSizeRange.y);
				Color parColor = starColors.Evaluate(Random.value);
				
				starsParsPos.Add(position);
	        	galaxyStars.particleSystem.Emit(position, Vector3.zero, size, lifespan, (Color32)parColor); 
			}
        }
	}
}
