// Remote module protocol (the module and the probe attached to it; stubs/remote-module answers it).
// Serial, 9600 8N1, ASCII. The host ends each command with "\r"; the module answers each command
// with one line ending "\r\n".
//   "I"        identify, sent on connect: "<firmware>,<probe type>,<serial no>,<model no>",
//              e.g. "PROBE FW VER 2.10,1,10234,6100D-M". The firmware text contains "VER"; the type is
//              the ProbeType number (0 = NONE: analog module, no digital probe).
//   "2"        battery voltage in volts, e.g. "7.38".
//   "V"        remote module version, e.g. "RM VER 1.04".
//   "T"        probe temperature in °C, e.g. "21.4512".
//   "C"        start compass calibration: "CAL". While calibrating, any single byte (the host sends
//              " " without "\r") stops it: "CAL DONE".
//   "A<f>"     set the gage factor of axis A (B<f>: axis B) to the number f, e.g. "A1.0025"; this is
//              ProbeConfig.GageCommandA/B on upload. Answer "A=<f>" ("B=<f>"); "ERR" on an analog module.
//   "R"        live reading: "<A>,<B>,<heading>": A and B in digits (gage factor applied), the compass
//              heading in degrees with one decimal, or "NaN" when the probe has no compass.
//   other      "ERR".
using System;
using System.Globalization;
using Caltetix_Lib.Workspace.Configuration;
using Caltetix_Lib.Workspace.Models;
using GK_Lib.Serial;

namespace GK_Lib.Connections
{
    /// <summary>
    /// Serial link to the remote module and the probe behind it (protocol above).
    /// </summary>
    public class RemoteModuleConnection
    {
        private const int ReplyTimeout = 1000;
        private string _comPort;
        private SerialPortConnection _link;
        private ProbeStatus _status = ProbeStatus.DISCONNECTED;
        private ProbeConfig _probe;
        private string _firmware = "";

        /// <summary>
        /// Nothing is opened until StartProbeConnection. Only comPort ("COM5:", or a device path) is
        /// used by the link; probePath, hole and the flag are the caller's context.
        /// </summary>
        public RemoteModuleConnection(string probePath, HoleConfig hole, string comPort, bool b)
        {
            _comPort = comPort;
        }

        public ProbeStatus RM_Status
        {
            get { return _status; }
        }

        /// <summary>The serial port is open.</summary>
        public bool IsConnected
        {
            get { return null != _link && _link.IsOpen; }
        }

        /// <summary>The attached probe as identified on connect (Type, SerialNumber, ModelNum); null before.</summary>
        public ProbeConfig CurrentProbe
        {
            get { return _probe; }
        }

        /// <summary>The last reply line from the module ("" before any).</summary>
        public string ProbeResponse
        {
            get { return (null == _link) ? "" : _link.LastLine; }
        }

        public string FirmwareVersion
        {
            get { return _firmware; }
        }

        public string SerialNumber
        {
            get { return (null == _probe) ? "" : _probe.SerialNumber; }
        }

        public string ModelNumber
        {
            get { return (null == _probe) ? "" : _probe.ModelNum; }
        }

        /// <summary>Live A reading in digits, set by ReadGages.</summary>
        public double GageA { get; private set; }

        /// <summary>Live B reading in digits, set by ReadGages.</summary>
        public double GageB { get; private set; }

        /// <summary>Live compass heading in degrees (NaN without a compass), set by ReadGages.</summary>
        public double CompassHeading { get; private set; }

        public void StartProbeConnection()
        {
            StartProbeConnection(_comPort);
        }

        /// <summary>
        /// Opens comPort and identifies the module and probe. On success RM_Status is CONNECTED; when
        /// the port cannot be opened or the module does not answer in time the port is left closed.
        /// </summary>
        public void StartProbeConnection(string comPort)
        {
            Close();
            _comPort = comPort;
            try
            {
                _link = new SerialPortConnection(comPort);
            }
            catch (Exception)
            {
                return;
            }
            string[] id = (_link.Query("I\r", ReplyTimeout) ?? "").Split(',');
            int type;
            if (id.Length != 4 || !int.TryParse(id[1], out type))
            {
                Close();
                return;
            }
            _firmware = id[0];
            _probe = new ProbeConfig(ProbeConfig.generateNewId());
            _probe.Type = (ProbeType)type;
            _probe.SerialNumber = id[2];
            _probe.ModelNum = id[3];
            _status = ProbeStatus.CONNECTED;
        }

        /// <summary>
        /// Sends a command; the reply arrives later in ProbeResponse. terminate appends the "\r" that
        /// ends a command (false only for the bare byte that stops the compass calibration).
        /// </summary>
        public void SendCommand(string command, bool terminate)
        {
            _link.Write(terminate ? command + "\r" : command);
        }

        /// <summary>
        /// Reads the live values once ("R") into GageA, GageB and CompassHeading, waiting for the reply.
        /// False when the module did not answer in time.
        /// </summary>
        public bool ReadGages()
        {
            string[] f = (_link.Query("R\r", ReplyTimeout) ?? "").Split(',');
            double a, b, heading;
            if (f.Length != 3
                || !double.TryParse(f[0], NumberStyles.Float, CultureInfo.InvariantCulture, out a)
                || !double.TryParse(f[1], NumberStyles.Float, CultureInfo.InvariantCulture, out b)
                || !double.TryParse(f[2], NumberStyles.Float, CultureInfo.InvariantCulture, out heading))
            {
                return false;
            }
            GageA = a;
            GageB = b;
            CompassHeading = heading;
            return true;
        }

        public void Close()
        {
            if (null != _link) _link.Close();
            _link = null;
            _probe = null;
            _firmware = "";
            _status = ProbeStatus.DISCONNECTED;
        }
    }
}
