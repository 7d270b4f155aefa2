/*
 * Sets one color channel of a material from 0–255 RGB and 0–1 alpha values when fired. On
 * activation it chooses the assigned material or this renderer's own and saves that channel's
 * current color. On deactivation, if ResetOnDeactive is set, it writes the saved color back. The
 * channel maps to the shader property _Color, _SpecColor, _ReflectColor or _Emission.
 */
using UnityEngine;

public abstract class SetMaterialColorReactorImpl : FireReactorBase {

    public Material material;

	public bool ResetOnDeactive = false;
    
    public affectChannel AffectChannel;
    /// <summary>
    /// This is the material actually changed. It is set in ActivateBehavior, so activation must
    /// come before Fire or DeactivateBehavior.
    /// </summary>
    Material _material;
    
    public enum affectChannel
	{
		mainColor,
        specularColor,
        reflectionColor,
        emissiveColor

    }
    ///R: between 0 and 255
    public float r;
    ///G: between 0 and 255
    public float g;
    ///B: between 0 and 255
    public float b;
    ///A: between 0 and 1
    public float a = 1;

	private Color originalColor;
	
	protected override void ActivateBehavior()
	{
		base.ActivateBehavior();
		
		if (material != null)
		{
			_material = material;
		}
		else
		{
			// Unity's renderer.material gives this object its own material instance, so the shared
			// asset is not changed here. An assigned material is edited directly.
			_material = gameObject.transform.renderer.material;

		}
		
		switch(AffectChannel)
		{
		case affectChannel.mainColor :
			originalColor = _material.GetColor("_Color");
			break;
		case affectChannel.reflectionColor :
			originalColor = _material.GetColor("_ReflectColor");
			break;
		case affectChannel.specularColor :
			originalColor = _material.GetColor("_SpecColor");
			break;
		case affectChannel.emissiveColor :
			originalColor = _material.GetColor("_Emission");
			break;
		}
	}

	public override void Fire()
	{
		// Any value out of range leaves the color unchanged. For example, r 128 becomes about
		// 0.502 in Unity's 0–1 Color.
		if( r >= 0 && r <= 255 &&
		    g >= 0 && g <= 255 &&
		    b >= 0 && b <= 255 &&
		    a >= 0 && a <= 1)
		{	
		switch(AffectChannel)
		{
		case affectChannel.mainColor :
                _material.SetColor("_Color", new Color(r / 255.0f, g / 255.0f, b / 255.0f, a));
				break;
            case affectChannel.reflectionColor:
                _material.SetColor("_ReflectColor", new Color(r / 255.0f, g / 255.0f, b / 255.0f, a));
				break;
            case affectChannel.specularColor:
                _material.SetColor("_SpecColor", new Color(r / 255.0f, g / 255.0f, b / 255.0f, a));
				break;
            case affectChannel.emissiveColor:
                _material.SetColor("_Emission", new Color(r / 255.0f, g / 255.0f, b / 255.0f, a));
				break;
		}
		}
		else
		{
			Debug.LogError("Your value is out of range.");
		}
	}
	
	protected override void DeactivateBehavior()
	{
		if(ResetOnDeactive)
		{
			switch(AffectChannel)
			{
			case affectChannel.mainColor :
				_material.SetColor("_Color", originalColor);
				break;
			case affectChannel.reflectionColor :
				_material.SetColor("_ReflectColor", originalColor);
				break;
			case affectChannel.specularColor :
				_material.SetColor("_SpecColor", originalColor);
				break;
			case affectChannel.emissiveColor :
				_material.SetColor("_Emission", originalColor);
				break;
			}
		}
		
		base.DeactivateBehavior();
	}
}
