using GK_604D_LiveRdgs2.View;
using NLog;
using System;
using Diagnostics = System.Diagnostics;
using Windows = System.Windows.Forms;
using IO = System.IO;
using Threading = System.Threading;

namespace GK_604D_LiveRdgs2
{
  static class Program
  {

    private static Logger _logger = LogManager.GetLogger("*");
    public static Logger Log { get { return _logger; } }

    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    [MTAThread]
    static void Main(string[] args)
    {
      // Missing arguments, or a null args array, become empty strings, so LiveReadings always
      // receives four non-null values: instance, warehouse, port name, baud rate.
      string instance = (args?.Length > 0) ? args[0] : "";
      string warehouse = (args?.Length > 1) ? args[1] : "";
      string portName = (args?.Length > 2) ? args[2] : "";
      string baudRate = (args?.Length > 3) ? args[3] : "";

      // A form that closed itself while starting is already disposed.
      LiveReadings form = new LiveReadings(instance, warehouse, portName, baudRate);
      if (!form.IsDisposed) Windows.Application.Run(form);
    }
  }
}
