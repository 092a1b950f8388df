namespace JalneTia.Communication.RestFs.TrafficControl
{
    /// <summary>
    /// A stepped delay: each step up doubles it, a step down shrinks it.
    /// </summary>
    public interface ITrafficInterval
    {
        int GetRandomDelayMillis();

        void AscendInterval();

        void DescendInterval();
    }
}
