namespace SmartDriveSync.Models
{
    using System;
    using System.Diagnostics;
    using System.Reflection;
    using System.Text;
    using SharedCode.Interfaces;

    /// <summary>
    /// Loads Exception description for HockeyApp.
    /// </summary>
    public class HockeyAppExceptionDescriptionLoader : IExceptionDescriptionLoader
    {
        /// <summary>
        /// Gets the exception description for given exception.
        /// E.g. StackTrace.
        /// </summary>
        /// <param name="ex">
        /// An exception instance.
        /// </param>
        /// <returns>
        /// Exception description for given exception.
        /// </returns>
        public string GetExceptionDescription(Exception ex)
        {
            // Builds one line per frame in the form "Namespace.Type.Method at IL_xxxx". IL offsets
            // need no symbol files.
            var stackTrace = new StringBuilder();

            StackFrame[] stackFrames = new StackTrace(ex).GetFrames();
            // GetFrames returns null when the trace has no frames, and the description is then
            // empty.
            if (stackFrames != null)
            {
                foreach (var frame in stackFrames)
                {
                    MethodBase thrower = frame.GetMethod();
                    Type ownerOfThrower = thrower.DeclaringType;

                    // A frame without a declaring type prints only the method name.
                    if (ownerOfThrower != null)
                    {
                        // Nested types are written with "." instead of the runtime "+" separator.
                        stackTrace.Append(ownerOfThrower.FullName.Replace('+', '.'));
                        stackTrace.Append(".");
                    }

                    stackTrace.Append(thrower.Name);
                    // The IL offset is written as four hex digits, e.g. 26 gives "IL_001a".
                    stackTrace.AppendFormat(" at IL_{0:x4}", frame.GetILOffset());
                    stackTrace.AppendLine();
                }
            }

            return stackTrace.ToString();
        }
    }
}
