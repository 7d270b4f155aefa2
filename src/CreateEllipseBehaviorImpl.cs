using UnityEngine;

/// <summary>
///
/// Creates a line shaped  ellipse from a base GameObject.
///
/// This ellipse creation system is able to create both cirlces if "circle" bool is checked,
/// and will create ellipses with a certain major and minor radius.
/// 
/// The attatched line GameObject gives complete control to the line's width.
/// 
/// </summary>

public abstract class CreateEllipseBehaviorImpl : BehaviorBase
{
	/// <summary>
	/// Defines the number of segments within a created ellipse.
	/// </summary>
	public int numSegments = 10;

	/// <summary>
	/// check this boolean to constrain this system to creating a circle.
	/// The minor and major values are the same, and thus, will create a circle.
	/// </summary>
	public bool isCircle = true;

	/// <summary>
	/// Defines the Major Radius of the ellipse.
	/// This is the radius that begins as 0, and far 90 and 270 degrees along 
	/// the unit circle, this X-value is defined. The same applies for a circle
	/// that will constraint the radius to the X/Z.
	/// </summary>
	public float majorRadius = 1f;

	/// <summary>
	/// this defines the MinorRadius of an ellipse. At 90 and 270 degrees along the
	/// unit circlem this Y-value is defined. This will constrain the radius to the Y/Z.
	/// </summary>
	public float minorRadius = 1f;

	/// <summary>
	/// Defines the width of the line used to create this ellipse.
	/// </summary>
	public float width = 1f;

	/// <summary>
	/// Defines the shader of the line used to create this ellipse.
	/// </summary>
	public Shader shader;

	/// <summary>
	/// Defines the texture of the line used to create this ellipse.
	/// </summary>
	public Texture texture;

	/// <summary>
	/// Defines the color of this ellipes.
	/// </summary>
	public Color color = Color.white;

	/// <summary>
	/// Decides if this line is in world space or not.
	/// </summary>
	public bool useWorldSpace;

	private LineRenderer lr;
	private bool activated;

	protected CreateEllipseBehaviorImpl()
	{
	}

	protected override void ActivateBehavior()
	{
		base.ActivateBehavior();

		// The line is built only on the first activation; later changes to the fields have no
		// effect after that.
		if (!activated)
		{
			if (!GetComponent<LineRenderer>())
			{
				lr = gameObject.AddComponent<LineRenderer>();
			}
			else
			{
				lr = GetComponent<LineRenderer>();
			}

			lr.useWorldSpace = this.useWorldSpace;

			if (shader)
			{
				// A new material is made from the shader found by name, so the shader must be
				// findable at runtime.
				lr.material = new Material(Shader.Find(shader.name));
			}

			if (texture)
			{
				// The texture is assigned to whatever material the line renderer has, whether that
				// is new or existing.
				lr.material.mainTexture = texture;
			}

			lr.SetColors(color, color);
			lr.SetWidth(width, width);
			// There is one more vertex than segments so that the last point repeats the first and
			// closes the loop: 10 segments give 11 points.
			lr.SetVertexCount(numSegments + 1);
			float majorRadius = this.majorRadius;
			// In circle mode the minor radius is ignored and the major radius is used on both
			// axes.
			float minorRadius = this.isCircle ? this.majorRadius : this.minorRadius;

			for (float i = 0; i < (numSegments + 1); i++)
			{
				// Points lie on the local X/Z plane, with the major radius on X and the minor
				// radius on Z. For i = 5 of 10, the angle is pi, giving (-major, 0, 0).
				Vector3 pos = new Vector3(majorRadius * Mathf.Cos(2 * Mathf.PI * i / numSegments), 0, minorRadius * Mathf.Sin(2 * Mathf.PI * i / numSegments));
				lr.SetPosition((int)i, pos);
			}
			this.activated = true;
		}
	}

	/// <summary>
	/// Sets the width of the line GameObject used to create this ellipse.
	/// </summary>
	public void setWidth(float widthMult)
	{
		// The multiplier applies to the configured width and does not build on earlier calls, so
		// calling it twice with 2 gives width * 2, not width * 4.
		float finalWidth = this.width * widthMult;
		// This depends on lr, which is set only after the first activation.
		lr.SetWidth(finalWidth, finalWidth);
	}

	public override void UpdateBehavior()
	{
	}
}
