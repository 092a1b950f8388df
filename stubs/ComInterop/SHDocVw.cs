// Stand-in for the COM interop assembly SHDocVw ("Microsoft Internet Controls"): the members the
// program calls, late-bound to the shell's open windows through the ProgID "Shell.Application"
// (see LateBound.cs). Not part of the product.
namespace SHDocVw
{
    using System;
    using System.Collections;
    using ComInterop;

    /// <summary>
    /// The open Explorer windows, each an InternetExplorer.
    /// </summary>
    public interface ShellWindows : IEnumerable
    {
    }

    public interface InternetExplorer
    {
        string LocationURL { get; }

        int HWND { get; }

        void Refresh();
    }

    public class ShellWindowsClass : ShellWindows
    {
        private readonly object windows = LateBound.Call(LateBound.Create("Shell.Application"), "Windows");

        public IEnumerator GetEnumerator()
        {
            int count = (int)LateBound.Get(this.windows, "Count");
            for (int index = 0; index < count; index++)
            {
                object window = LateBound.Call(this.windows, "Item", index);
                if (window != null)
                {
                    yield return new Window(window);
                }
            }
        }

        private sealed class Window : InternetExplorer
        {
            private readonly object window;

            internal Window(object window)
            {
                this.window = window;
            }

            public string LocationURL
            {
                get { return (string)LateBound.Get(this.window, "LocationURL"); }
            }

            public int HWND
            {
                get { return unchecked((int)Convert.ToInt64(LateBound.Get(this.window, "HWND"))); }
            }

            public void Refresh()
            {
                LateBound.Call(this.window, "Refresh");
            }
        }
    }
}
