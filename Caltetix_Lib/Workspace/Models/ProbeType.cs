namespace Caltetix_Lib.Workspace.Models
{
    /// <summary>
    /// Kind of probe behind the remote module. NONE is an analog module with no digital probe.
    /// </summary>
    public enum ProbeType
    {
        NONE = 0,
        Inclinometer = 1,
        Spiral = 2,
        Tilt = 3,
        TWO_AXIS_VM = 4
    }
}
