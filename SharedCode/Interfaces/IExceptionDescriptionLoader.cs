/*
 * Turns an exception into a description string.
 */
using System;

namespace SharedCode.Interfaces
{
    public interface IExceptionDescriptionLoader
    {
        string GetExceptionDescription( Exception ex );
    }
}
