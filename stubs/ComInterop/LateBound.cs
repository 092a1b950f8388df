// Stand-in for the COM interop assemblies IWshRuntimeLibrary ("Windows Script Host Object Model")
// and SHDocVw ("Microsoft Internet Controls"), which are made from Windows type libraries and no
// registry serves. The types below reach the same Windows COM objects late-bound, through their
// ProgIDs; where there is no COM (off Windows) creating them throws. Not part of the product.
namespace ComInterop
{
    using System;
    using System.Reflection;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Creates a COM object by ProgID and calls its members through IDispatch.
    /// </summary>
    internal static class LateBound
    {
        internal static object Create(string progId)
        {
            Type type = Type.GetTypeFromProgID(progId);
            if (type == null)
            {
                throw new COMException("COM class not registered: " + progId);
            }

            return Activator.CreateInstance(type);
        }

        internal static object Call(object target, string name, params object[] args)
        {
            return target.GetType().InvokeMember(name, BindingFlags.InvokeMethod, null, target, args);
        }

        internal static object Get(object target, string name)
        {
            return target.GetType().InvokeMember(name, BindingFlags.GetProperty, null, target, null);
        }

        internal static void Set(object target, string name, object value)
        {
            target.GetType().InvokeMember(name, BindingFlags.SetProperty, null, target, new[] { value });
        }
    }
}
