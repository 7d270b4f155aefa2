using UnityEngine;

/// <summary>
/// All the code to get color from a material's texture and assign it to another material
/// </summary>
public abstract class ColorPickerBehaviorImpl : BehaviorBase
{
	public Texture2D colorSourceTexture;
	public Material targetMaterial;
	private Texture2D tex;
	public bool resetColorOnDeactive = true;
	private Color originalColor;

	protected ColorPickerBehaviorImpl()
	{
	}

	protected override void ActivateBehavior()
	{
		base.ActivateBehavior();

		if (colorSourceTexture != null)
		{
			tex = colorSourceTexture;
		}
		else
		{
			// With no source texture set, colours are sampled from this object's own main texture.
			tex = (Texture2D)renderer.material.mainTexture;
		}

		if (targetMaterial != null && resetColorOnDeactive)
		{
			// The colour before activation is kept so that deactivation can restore it.
			originalColor = targetMaterial.color;
		}
	}

	protected override void DeactivateBehavior()
	{
		if (targetMaterial != null && resetColorOnDeactive)
		{
			targetMaterial.color = originalColor;
		}

		base.DeactivateBehavior();
	}

	/// <summary>
	/// Updates the color of the behavior. (change color with mouse click)
	/// </summary>
	public override void UpdateBehavior()
	{
		if (!Input.GetMouseButton(0))
		{
			return;
		}

		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit = new RaycastHit();
		if (!Physics.Raycast(ray, out hit))
		{
			//not detected anything
			return;
		}

		// A hit is only used when it is on a MeshCollider whose renderer has a textured material,
		// because only a mesh collider supplies texture coordinates.
		Renderer rend = hit.collider.renderer;
		MeshCollider meshCollider = hit.collider as MeshCollider;

		if (rend == null || rend.sharedMaterial == null || rend.sharedMaterial.mainTexture == null || meshCollider == null)
		{
			return;
		}

		Vector2 pixelUV = hit.textureCoord;
		Color color = new Color();
		// The UV coordinates come from the hit object but are sampled from tex, so both should
		// share the same UV layout.
		color = tex.GetPixelBilinear(pixelUV.x, pixelUV.y);
		// Only fully opaque pixels are applied, so transparent areas of the texture leave the
		// colour as it is.
		if (color.a == 1 && targetMaterial != null)
		{
			targetMaterial.color = color;
		}
	}
}
