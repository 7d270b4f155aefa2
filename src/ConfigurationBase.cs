/*
 * Base component for configuration-built managers that tracks a lifecycle status: Activate,
 * Deactivate and Destroy each mark Changing, run an overridable hook and record the outcome or
 * Error.
 */
using UnityEngine;

public abstract class ConfigurationBase : MonoBehaviour
{
	private ObjectStatus status;

	public virtual ObjectStatus Status
	{
		get { return status; }
		protected set { status = value; }
	}

	public void Activate()
	{
		Status = ObjectStatus.Changing;

		if (DoActivate())
		{
			Status = ObjectStatus.Active;
		}
		else
		{
			Status = ObjectStatus.Error;
		}
	}

	protected virtual bool DoActivate()
	{
		return true;
	}

	public void Deactivate()
	{
		Status = ObjectStatus.Changing;

		if (DoDeactivate())
		{
			Status = ObjectStatus.Inactive;
		}
		else
		{
			Status = ObjectStatus.Error;
		}
	}

	protected virtual bool DoDeactivate()
	{
		return true;
	}

	public void Destroy()
	{
		Status = ObjectStatus.Changing;

		if (DoDestroy())
		{
			Status = ObjectStatus.Destroying;
		}
		else
		{
			Status = ObjectStatus.Error;
		}

		// Removes this component after the hook, whatever its result.
		Destroy(this);
	}

	protected virtual bool DoDestroy()
	{
		return true;
	}

	private void OnDestroy()
	{
		// Runs the teardown when the component is destroyed by other means, such as its GameObject
		// being destroyed.
		if(Status != ObjectStatus.Destroying)
		{
			Destroy();
		}
	}
}
