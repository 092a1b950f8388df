/*
 * Factory contract whose only product is the shell extension component.
 */
namespace JalneTia.PcSync.Logic.Utilities.Setup
{
    public interface IExtraComponentFactory
    {
        IExtraComponent CreateShellExtensionComponent();
    }
}
