// Receives the experience handler (an ExperienceHandler or a ToolkitExperienceHandler) when
// the handler gathers its subscribers.
public interface iExperienceHandlerSubscriber
{
	void SetExperienceHandler(object obj);
}
