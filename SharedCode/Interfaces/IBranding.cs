/*
 * Returns a branding value of type T for a resource key.
 */
namespace SharedCode.Interfaces
{
    public interface IBranding
    {
        T GetBrandingValue<T>( string resourceKey );
    }
}
