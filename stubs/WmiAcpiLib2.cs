// Stand-in: the vendor's MSIWMIACPI2 library (EC RAM access through the WMI ACPI interface),
// backed by the in-memory SimulatedEC. Only the members the programs call. Not the vendor's code.
using HardwareStubs;

namespace MSIWMIACPI2
{
    public class WmiAcpiLib2
    {
        public enum Methods
        {
            Get_Data,
            Set_Data
        }

        public int WmiMajorVersion
        {
            get { return 2; }
        }

        /// <summary>
        /// Get_Data returns the EC byte at the address in output[1]; Set_Data stores input[0]
        /// there.
        /// </summary>
        public bool ExecuteWmiMethod(Methods method, byte address, byte[] input, out byte[] output)
        {
            output = new byte[2];
            if (method == Methods.Get_Data)
            {
                output[1] = SimulatedEC.Read(address);
            }
            else
            {
                SimulatedEC.Write(address, input[0]);
            }
            return true;
        }
    }
}
