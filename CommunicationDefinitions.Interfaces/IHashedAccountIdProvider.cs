namespace CommunicationDefinitions.Interfaces
{
    /// <summary>
    /// Fetches the hashed account id of a user; an empty string means it could not be fetched.
    /// </summary>
    public interface IHashedAccountIdProvider
    {
        string GetHashedAccountId(string userName, string password);
    }
}
