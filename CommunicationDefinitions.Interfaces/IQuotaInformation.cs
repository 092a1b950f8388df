namespace CommunicationDefinitions.Interfaces
{
    using System.Net;

    /// <summary>
    /// Used and total storage space of an account, with the HTTP status of the request that read
    /// them; a status of 0 means no HTTP answer was received.
    /// </summary>
    public interface IQuotaInformation
    {
        ulong UsedSpace { get; }

        ulong MaxSpace { get; }

        HttpStatusCode StatusCode { get; }
    }
}
