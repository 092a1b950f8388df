namespace JalneTia.Communication.RestFs.Representations
{
    /// <summary>
    /// The answer for one resource of a move, copy or update; its content is not read.
    /// </summary>
    public class StatusResponseEntry
    {
    }
}
