namespace Caltetix_Lib.Workspace.Models.DataLoggerModel
{
    /// <summary>
    /// Data logger models a hole page may be set up for (the SELSAVIO-604D readout).
    /// </summary>
    public enum DataLoggerModels
    {
        GK604D
    }
}
