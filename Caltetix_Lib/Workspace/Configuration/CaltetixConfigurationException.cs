using System;

namespace Caltetix_Lib.Workspace.Configuration
{
    /// <summary>
    /// A configuration element or the configuration registry could not be read or written.
    /// </summary>
    public class CaltetixConfigurationException : Exception
    {
        public CaltetixConfigurationException(string message) : base(message)
        {
        }

        public CaltetixConfigurationException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
