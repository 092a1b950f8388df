// Stand-in for the two types of WPF's PresentationCore that the wizard's page view models load
// when they run without a window, as under Mono, which has no WPF: Visibility, which their
// button properties carry, and CommandManager, whose RequerySuggested the pages listen to. WPF
// raises RequerySuggested after user input; here InvalidateRequerySuggested raises it at once,
// and the handlers are held strongly, not weakly.
[assembly: System.Reflection.AssemblyVersion("4.0.0.0")]

namespace System.Windows
{
    public enum Visibility
    {
        Visible,
        Hidden,
        Collapsed,
    }
}

namespace System.Windows.Input
{
    public static class CommandManager
    {
        public static event EventHandler RequerySuggested;

        public static void InvalidateRequerySuggested()
        {
            RequerySuggested?.Invoke(null, EventArgs.Empty);
        }
    }
}
