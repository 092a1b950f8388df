namespace CommunicationDefinitions.Interfaces
{
    /// <summary>
    /// Signs in to the login service and returns the personal agent context as JSON text.
    /// </summary>
    public interface IPersonalAgentContextService
    {
        /// <summary>
        /// Returns the context JSON, or an empty string when the sign-in or the request fails.
        /// </summary>
        string GetServiceContext(string userName, string password);
    }
}
