namespace CommunicationDefinitions.Interfaces
{
    /// <summary>
    /// Checks a user name and password against the server; the result's status tells whether they
    /// were accepted.
    /// </summary>
    public interface ICredentialsValidator
    {
        IQuotaInformation GetQuotaInformation(string userName, string password);
    }
}
