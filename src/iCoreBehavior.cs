// Marks a component as one of the app's own trigger, reactor or behaviour scripts.
public interface iCoreBehavior
{
}
