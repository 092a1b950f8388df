/*
 * Computes once, at type initialization, whether the current process name starts with "devenv",
 * "XDesProc" or "Blend", ignoring case.
 */
using System;
using System.Diagnostics;

namespace SharedCode
{
    public static class Ide
    {
      public static readonly bool DesignMode = Process.GetCurrentProcess().ProcessName.StartsWith( "devenv", StringComparison.OrdinalIgnoreCase ) ||
                                                 Process.GetCurrentProcess().ProcessName.StartsWith( "XDesProc", StringComparison.OrdinalIgnoreCase ) ||
                                                 Process.GetCurrentProcess().ProcessName.StartsWith( "Blend", StringComparison.OrdinalIgnoreCase );
    }
}
