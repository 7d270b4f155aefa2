/*
 * Fades one color property of the object's material from the value it had at first activation
 * toward a target built from per-channel overrides. ActivateBehavior caches the material and its
 * starting color the first time it runs, and restores that color on later activations. Fire builds
 * the target once and starts the fade, and UpdateBehavior advances the blend each frame until it
 * reaches the target. Activation has to come before the first Fire, because the target is derived
 * from the captured color and the cached material.
 */
using UnityEngine;


/// <summary>
/// Fade reactor impl.
/// Fades over time.  Resets at activation.
/// </summary>

public abstract class SuperFadeReactorImpl : FireReactorBase
{
    public enum affectChannel
    {
        mainColor,
        specularColor,
        reflectionColor,
        emissiveColor,
    }
    
    /// <summary>
    /// Selects the shader property used in all three switch statements: _Color, _SpecColor,
    /// _ReflectColor or _Emission.
    /// </summary>
    public affectChannel AffectChannel;
    public float fadeTime = 1f;
    
    /* Alpha */
    [HideInInspector]
    public bool affectAlpha;
    [HideInInspector]
    public float targetValueOfAlpha;
    
    /* Red */
    [HideInInspector]
    public bool affectR;
    [HideInInspector]
    public float targetValueOfR;
    
    /* Green */
    [HideInInspector]
    public bool affectG;
    [HideInInspector]
    public float targetValueOfG;
    
    /* Blue */
    [HideInInspector]
    public bool affectB;
    [HideInInspector]
    public float targetValueOfB;
    
    
    //the setup of our color
    private bool setupComplete = false;
    
    //the original color of our object
    private Color targetColor;
    private Color originalColor;
    
    //where we are on our fade
    private float fade = 0f;
    
    //whether or not we're actively fading
    private bool fading = false;

    private Material material;
    
    /// <summary>
    /// A Fire during a running fade is ignored, so the fade is not restarted. Otherwise fade goes
    /// back to 0, which snaps the channel back to originalColor on the next frame.
    /// </summary>
    public override void Fire()
    {
        //if the reactor is already fading, we don't want to mess with it
        if(fading) return;
        
        //if the colors haven't been set up yet, do it now
        if(!setupComplete) SetupColors();
        
        //we're fading
        fading = true;
        
        //we want to start on the left at 0
        fade = 0.0f;
    }
    
    private void SetupColors()
    {
        // The target starts as the captured color and only the flagged components are overwritten.
        // For example, with only affectAlpha set and targetValueOfAlpha 0, RGB is kept and alpha
        // fades to zero. setupComplete is never cleared, so later edits to these fields are not
        // picked up.
        targetColor = originalColor;
        
        if(affectAlpha) targetColor.a = targetValueOfAlpha;
        
        if(affectR) targetColor.r = targetValueOfR;
        
        if(affectG) targetColor.g = targetValueOfG;
        
        if(affectB) targetColor.b = targetValueOfB;
        
        //sets that we're done getting our colors ready
        setupComplete = true;
    }
    
    public override void UpdateBehavior()
    {   
        if(!fading) return;

        // A disabled renderer ends the fade, but this frame's step and color write below still
        // run.
        if(!gameObject.transform.renderer.enabled)
        {
            Log("Fade Reactor: Object Renderer Disabled");
            fading = false;
        }
        
        // Progress is the fraction of fadeTime elapsed. With fadeTime 2 and a 0.5 s frame, fade
        // grows by 0.25 per frame and reaches 1 after four frames; a fadeTime of 0 gives an
        // infinite step that is clamped at once.
        fade += Time.deltaTime/fadeTime;
        
        // Clamping puts Lerp exactly on the target for the last frame and ends the fade.
        if(fade >= 1.0f)
        {
            fade = 1.0f;
            fading = false;
        }

        switch(AffectChannel)
        {
            case affectChannel.mainColor: 
                material.SetColor("_Color", Color.Lerp(originalColor, targetColor, fade));
                Log(material.color.ToString());
                break;
            case affectChannel.reflectionColor: 
                material.SetColor("_ReflectColor", Color.Lerp(originalColor, targetColor, fade));
                break;
            case affectChannel.specularColor: 
                material.SetColor("_SpecColor", Color.Lerp(originalColor, targetColor, fade));
                break;
            case affectChannel.emissiveColor: 
                material.SetColor("_Emission", Color.Lerp(originalColor, targetColor, fade));
                break;
        }   
    }

    protected override void ActivateBehavior()
    {
        base.ActivateBehavior();

        // renderer.material gives this object its own material instance on first access, so the
        // fade does not change other objects that share the material.
        if(material == null)
        {
            Log("GetColor");
            material = gameObject.transform.renderer.material;

            switch(AffectChannel)
            {
                case affectChannel.mainColor:
                    originalColor = material.GetColor("_Color");
                    break;
                case affectChannel.reflectionColor:
                    originalColor = material.GetColor("_ReflectColor");
                    break;
                case affectChannel.specularColor:
                    originalColor = material.GetColor("_SpecColor");
                    break;
                case affectChannel.emissiveColor:
                    originalColor = material.GetColor("_Emission");
                    break;
            }
        }
        else
        {
            // On later activations the cached material is set back to the captured color, which
            // undoes the previous run's fade.
            Log("ResetColor");
            switch(AffectChannel)
            {
                case affectChannel.mainColor:
                    material.SetColor("_Color", originalColor);
                    break;
                case affectChannel.reflectionColor:
                    material.SetColor("_ReflectColor", originalColor);
                    break;
                case affectChannel.specularColor:
                    material.SetColor("_SpecColor", originalColor);
                    break;
                case affectChannel.emissiveColor:
                    material.SetColor("_Emission", originalColor);
                    break;
            }
        }   
    }
}
