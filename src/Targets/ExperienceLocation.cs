/*
 * Names the two places an experience can be located: on the target or at the center of the screen.
 */
namespace Targets
{
    public enum ExperienceLocation
    {
        Target,
        CenterScreen
    }
}
