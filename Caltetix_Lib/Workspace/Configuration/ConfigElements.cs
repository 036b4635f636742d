namespace Caltetix_Lib.Workspace.Configuration
{
    /// <summary>
    /// Kinds of archived elements in file maintenance; the order indexes the restore tables.
    /// </summary>
    public enum ConfigElements
    {
        Data = 0,
        Hole = 1,
        Project = 2,
        Workspace = 3,
        Probe = 4,
        ProbeLib = 5
    }
}
