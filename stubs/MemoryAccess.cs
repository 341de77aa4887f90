// Stand-in: the vendor's MemoryIO library (EC RAM and SMBus access through I/O ports), backed by
// the in-memory SimulatedEC. Only the members the programs call. Not the vendor's code.
using System.Globalization;
using HardwareStubs;

namespace MemoryIO
{
    public class MemoryAccess
    {
        public bool bMIOSupportWMI20 = true;
        public string EC_HIGH = "HIGH";
        public string EC_LOW = "LOW";
        public string EC_DATA = "DATA";
        /// <summary>
        /// High byte of the EC RAM window; the stand-in has only this one 256-byte window, so the
        /// selected address's low byte picks the EC byte.
        /// </summary>
        public string EC_Ram_Address = "00";
        private int selectedLow = 0;

        public string Read(string hexAddress)
        {
            return SimulatedEC.Read(ParseHex(hexAddress)).ToString("X2");
        }

        public void Write(string hexAddress, string hexValue)
        {
            SimulatedEC.Write(ParseHex(hexAddress), (byte)ParseHex(hexValue));
        }

        /// <summary>
        /// EC_LOW selects the address within the window that EC_HIGH names, EC_DATA writes the
        /// selected byte.
        /// </summary>
        public void SetEC(string port, string hexValue)
        {
            if (port == EC_LOW)
            {
                selectedLow = ParseHex(hexValue);
            }
            else if (port == EC_DATA)
            {
                SimulatedEC.Write(selectedLow, (byte)ParseHex(hexValue));
            }
        }

        /// <summary>
        /// Gives the selected byte as hex text; only EC_DATA is read.
        /// </summary>
        public string GetEC(string port, string unused)
        {
            return SimulatedEC.Read(selectedLow).ToString("X2");
        }

        public int RunSMBusCommandAndGetDate(string hexCommand)
        {
            return SimulatedEC.ReadWord(ParseHex(hexCommand));
        }

        public int[] RunSMBusCommandAndGetPFAndOPerationStatus(string hexCommand)
        {
            return SimulatedEC.ReadBlock(ParseHex(hexCommand));
        }

        private static int ParseHex(string hex)
        {
            return int.Parse(hex.Trim(), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        }
    }
}
