/*
 * Sets Photo to 0 and Print to 1; Count then takes 2, which is the number of review types.
 */
namespace UI.AppMenu.ImageReview
{
    public enum ReviewType
    {
        Photo = 0,
        Print = 1,
        Count
    }
}
