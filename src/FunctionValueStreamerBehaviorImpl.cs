/*
 * Computes one value per update from a function of time. That value is written into every selected
 * position, rotation and scale component. Position and rotation go to local or world space
 * depending on localSpace, and scale is always local.
 */
using UnityEngine;

/// <summary>
/// Fuction Value Streamer Behavior
/// This Module Maps Function Value into Position/Rotation/Scale
/// </summary>
public abstract class FunctionValueStreamerBehaviorImpl : BehaviorBase
{
	public enum operations
	{
		time,
		sin,
		cos,
		noise
	};
		
	public bool mapTx = true;
	public bool mapTy;
	public bool mapTz;
	public bool mapRx;
	public bool mapRy;
	public bool mapRz;
	public bool mapSx;
	public bool mapSy;
	public bool mapSz;

	/// <summary>
	/// Cast to the operations enum. Values outside 0–3 match no case, so every mapped component is
	/// set to 0.
	/// </summary>
	public int opIdx;
	public float amp = 1.0f;
	public float speed = 1.0f;
	public float offset;
	public bool posOnly = true;
	public bool localSpace = true;

	protected FunctionValueStreamerBehaviorImpl()
	{
	}

	public override void UpdateBehavior()
	{
		float val = 0.0f;

		switch ((operations)opIdx)
		{
			case operations.time:
				// Linear ramp: speed units per second starting at offset, with no amp and no wrap.
				val = speed * Time.time + offset;
				break;

			case operations.sin:
				// With amp 2, speed π, offset 0 and Time.time 0.5, val is 2 * sin(π/2) = 2.
				val = amp * Mathf.Sin(speed * Time.time + offset);
				break;

			case operations.cos:
				val = amp * Mathf.Cos(speed * Time.time + offset);
				break;

			case operations.noise:
				if (posOnly)
				{
					// The offset chooses the noise row and time scrolls along it. The result is
					// roughly 0 to amp.
					val = amp * Mathf.PerlinNoise(offset, speed * Time.time);
				}
				else
				{
					// Shifting by 0.5 and doubling spreads the noise to roughly -amp to amp.
					val = amp * 2 * (Mathf.PerlinNoise(offset, speed * Time.time) - 0.5f);
				}
				break;         // -1 to 1
		}

		if (localSpace)
		{
			// Every selected component receives the same val. Each write keeps the other
			// components as they are at that moment.
			if (mapTx)
			{
				transform.localPosition = new Vector3(val, transform.localPosition.y, transform.localPosition.z);
			}
			if (mapTy)
			{
				transform.localPosition = new Vector3(transform.localPosition.x, val, transform.localPosition.z);
			}
			if (mapTz)
			{
				transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, val);
			}
			if (mapRx)
			{
				// Rebuilding from the current Euler angles can re-express the other axes with
				// equivalent but different numbers.
				transform.localRotation = Quaternion.Euler(val, transform.localEulerAngles.y, transform.localEulerAngles.z);
			}
			if (mapRy)
			{
				transform.localRotation = Quaternion.Euler(transform.localEulerAngles.x, val, transform.localEulerAngles.z);
			}
			if (mapRz)
			{
				transform.localRotation = Quaternion.Euler(transform.localEulerAngles.x, transform.localEulerAngles.y, val);
			}
		}
		else
		{
			if (mapTx)
			{
				transform.position = new Vector3(val, transform.position.y, transform.position.z);
			}
			if (mapTy)
			{
				transform.position = new Vector3(transform.position.x, val, transform.position.z);
			}
			if (mapTz)
			{
				transform.position = new Vector3(transform.position.x, transform.position.y, val);
			}
			if (mapRx)
			{
				transform.rotation = Quaternion.Euler(val, transform.eulerAngles.y, transform.eulerAngles.z);
			}
			if (mapRy)
			{
				transform.rotation = Quaternion.Euler(transform.eulerAngles.x, val, transform.eulerAngles.z);
			}
			if (mapRz)
			{
				transform.rotation = Quaternion.Euler(transform.eulerAngles.x, transform.eulerAngles.y, val);
			}
		}
		// Sin, cos and signed noise produce negative values here, which mirror the object, and a
		// zero value collapses that axis.
		if (mapSx)
		{
			transform.localScale = new Vector3(val, transform.localScale.y, transform.localScale.z);
		}
		if (mapSy)
		{
			transform.localScale = new Vector3(transform.localScale.x, val, transform.localScale.z);
		}
		if (mapSz)
		{
			transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, val);
		}
	}
}
