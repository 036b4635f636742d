namespace GK_Lib.Connections
{
    /// <summary>State of the link to the remote module.</summary>
    public enum ProbeStatus
    {
        /// <summary>No port open, or the module did not answer.</summary>
        DISCONNECTED,
        /// <summary>The module answered the identify command.</summary>
        CONNECTED
    }
}
