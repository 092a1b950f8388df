// Stand-in for the COM interop assembly IWshRuntimeLibrary ("Windows Script Host Object Model"):
// the members the program calls, late-bound to the ProgID "WScript.Shell" (see LateBound.cs).
// Not part of the product.
namespace IWshRuntimeLibrary
{
    using ComInterop;

    public interface WshShell
    {
        /// <summary>
        /// Opens the shortcut file at the path, or a new one that Save writes there; the result is
        /// an IWshShortcut.
        /// </summary>
        object CreateShortcut(string pathLink);
    }

    public interface IWshShortcut
    {
        string TargetPath { get; set; }

        string Description { set; }

        string IconLocation { set; }

        void Save();
    }

    public class WshShellClass : WshShell
    {
        private readonly object shell = LateBound.Create("WScript.Shell");

        public object CreateShortcut(string pathLink)
        {
            return new Shortcut(LateBound.Call(this.shell, "CreateShortcut", pathLink));
        }

        private sealed class Shortcut : IWshShortcut
        {
            private readonly object shortcut;

            internal Shortcut(object shortcut)
            {
                this.shortcut = shortcut;
            }

            public string TargetPath
            {
                get { return (string)LateBound.Get(this.shortcut, "TargetPath"); }
                set { LateBound.Set(this.shortcut, "TargetPath", value); }
            }

            public string Description
            {
                set { LateBound.Set(this.shortcut, "Description", value); }
            }

            public string IconLocation
            {
                set { LateBound.Set(this.shortcut, "IconLocation", value); }
            }

            public void Save()
            {
                LateBound.Call(this.shortcut, "Save");
            }
        }
    }
}
