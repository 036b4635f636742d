namespace Caltetix_Lib.Workspace.Configuration
{
    /// <summary>
    /// Kind of a configuration element. DATALOGGER is the older name of a hole.
    /// </summary>
    public enum ConfigurationType
    {
        WORKSPACE,
        PROJECT,
        HOLE,
        PROBE,
        PROBE_LIBRARY,
        DATALOGGER
    }
}
