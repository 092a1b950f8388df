namespace CommunicationDefinitions.Interfaces
{
    /// <summary>
    /// Reads the account's storage space from the server, creating the account's storage there
    /// when it does not exist yet.
    /// </summary>
    public interface IQuotaProvider
    {
        IQuotaInformation GetQuotaInformation(string userName, string password);
    }
}
