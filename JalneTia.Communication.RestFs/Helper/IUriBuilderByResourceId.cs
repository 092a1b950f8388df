namespace JalneTia.Communication.RestFs.Helper
{
    /// <summary>
    /// Builds an endpoint address from a resource id.
    /// </summary>
    public interface IUriBuilderByResourceId
    {
        string Build(string resourceId);
    }
}
