/*
 * Accepts an exception for reporting and returns nothing.
 */
using System;

namespace SharedCode.Interfaces
{
    public interface IExceptionReporter
    {
        void ReportException( Exception ex );
    }
}
