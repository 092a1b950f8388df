namespace JalneTia.Communication.RestFs
{
    /// <summary>
    /// The address, identity and session that every call of one RestFs client carries.
    /// </summary>
    public interface IRestFsContext
    {
        string ApiUri { get; }

        string ApiKey { get; }

        string UserAgent { get; }

        string AppHeader { get; }

        string UserName { get; }

        string SessionId { get; }
    }
}
