// Lifecycle state of a manager (see ConfigurationBase).
public enum ObjectStatus
{
	Init,
	Changing,
	Active,
	Inactive,
	Destroying,
	Error,
}
