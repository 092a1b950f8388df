/*
 * Factory interface whose Create method returns an ITasksComposer instance.
 */
namespace JalneTia.PcSync.Logic.Sync.Core.FileReuse
{
    public interface ITasksComposerFactory
    {
        ITasksComposer Create();
    }
}
