// Stand-in for the two types of WPF's PresentationFramework that an IDialogService carries in its
// message box method, so that the wizard's dialog service can be answered without a window, as
// under Mono, which has no WPF.
[assembly: System.Reflection.AssemblyVersion("4.0.0.0")]

namespace System.Windows
{
    public enum MessageBoxButton
    {
        OK = 0,
        OKCancel = 1,
        YesNoCancel = 3,
        YesNo = 4,
    }

    public enum MessageBoxResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Yes = 6,
        No = 7,
    }
}
