namespace GK_Lib.Settings
{
    /// <summary>
    /// Holds the data logger models under the name DataLoggerModel.DataLoggerModels, which callers
    /// importing Caltetix_Lib.Workspace.Models use (there DataLoggerModel is a namespace).
    /// </summary>
    public static class DataLoggerModel
    {
        public enum DataLoggerModels
        {
            GK604D
        }
    }
}
