using UnityEngine;

public static class MathUtils
{
	public enum EaseType
	{
		In,
	}

	// Eases a 0 to 1 ratio; the ratio is clamped first. In starts slowly: t squared, e.g. 0.5 gives 0.25.
	public static float EaseLerp(float t, EaseType type)
	{
		t = Mathf.Clamp01(t);
		switch (type)
		{
			case EaseType.In:
				return t * t;
			default:
				return t;
		}
	}
}
