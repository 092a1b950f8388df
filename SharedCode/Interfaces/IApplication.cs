namespace SharedCode.Interfaces
{
    /// <summary>
    /// Describes the running program and where it is, or is proposed to be, installed.
    /// </summary>
    public interface IApplication
    {
        string ProductName { get; }
        string ProposedInstalledDirPath { get; }
        string ProposedInstalledExePath { get; }
        string LongName { get; }
        string ProductVersion { get; }
        string CompanyName { get; }
        string Copyright { get; }
        string Description { get; }
        string RunningExeName { get; }
        string RunningDirPath { get; }
        bool IsRunningFromSetupDir { get; }
        bool IsRunningAsInstalled { get; }
    }
}
