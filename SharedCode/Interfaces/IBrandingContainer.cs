/*
 * Returns the branding that applies to the current context.
 */
namespace SharedCode.Interfaces
{
    public interface IBrandingContainer
    {
        IBranding GetActiveBranding();
    }
}
