using System;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Threading;

namespace GK_Lib.Serial
{
    /// <summary>
    /// A line-oriented serial link: writes text and collects the replies line by line on a background
    /// thread (Mono's SerialPort never raises DataReceived).
    /// </summary>
    public class SerialPortConnection
    {
        private readonly SerialPort _port;
        private readonly AutoResetEvent _lineArrived = new AutoResetEvent(false);
        private readonly Thread _reader;
        private volatile string _lastLine = "";
        private volatile bool _closing;

        /// <summary>
        /// Opens the port ("COM5:" and "COM5" name the same port; on Linux a device path) and drops
        /// whatever an earlier session left unread. Throws when the port cannot be opened.
        /// </summary>
        public SerialPortConnection(string portName)
        {
            _port = new SerialPort(portName.TrimEnd(':'));
            _port.ReadTimeout = 100;
            _port.Open();
            _port.DiscardInBuffer();
            _reader = new Thread(ReadLines);
            _reader.IsBackground = true;
            _reader.Start();
        }

        public bool IsOpen
        {
            get { return _port.IsOpen; }
        }

        /// <summary>The last complete line received, without its line end; "" before the first.</summary>
        public string LastLine
        {
            get { return _lastLine; }
        }

        public void Write(string text)
        {
            _port.Write(text);
        }

        /// <summary>
        /// Writes text and waits up to timeout ms for the next line; null when none came.
        /// </summary>
        public string Query(string text, int timeout)
        {
            _lineArrived.Reset();
            _port.Write(text);
            return _lineArrived.WaitOne(timeout) ? _lastLine : null;
        }

        /// <summary>Stops the reader (within one read timeout), then closes the port.</summary>
        public void Close()
        {
            _closing = true;
            _reader.Join();
            _port.Close();
        }

        private void ReadLines()
        {
            StringBuilder line = new StringBuilder();
            byte[] buf = new byte[256];
            while (!_closing)
            {
                int n;
                try
                {
                    n = _port.Read(buf, 0, buf.Length);
                }
                catch (TimeoutException)
                {
                    continue;
                }
                catch (IOException)
                {
                    return;
                }
                // End of file: the device went away.
                if (n == 0) return;
                for (int i = 0; i < n; i++)
                {
                    char c = (char)buf[i];
                    if (c == '\n')
                    {
                        _lastLine = line.ToString();
                        line.Length = 0;
                        _lineArrived.Set();
                    }
                    else if (c != '\r')
                    {
                        line.Append(c);
                    }
                }
            }
        }
    }
}
