namespace JalneTia.Communication.RestFs.HttpClient
{
    /// <summary>
    /// Turns an answer's body into T; an empty body gives null.
    /// </summary>
    public interface IRestFsResponseParser
    {
        T Parse<T>(string content) where T : class;
    }
}
