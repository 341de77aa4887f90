// Stand-in: the laptop's embedded controller (EC) and its battery, simulated in memory for the
// MemoryIO and MSIWMIACPI2 stand-ins. Not the vendor's code.
using System.Collections.Generic;

namespace HardwareStubs
{
    /// <summary>
    /// 256 bytes of EC RAM and one battery's SMBus words. 0x30 bit 0 reports the AC adapter as
    /// present; while 0xBF bit 0 (discharge mode) is set, each read of the charge (0x0d) drops it
    /// one step towards 0, otherwise it rises one step towards 100.
    /// </summary>
    internal static class SimulatedEC
    {
        private static readonly object syncRoot = new object();
        private static readonly byte[] ram = new byte[256];
        private static int relativeStateOfCharge = 60;
        private static readonly Dictionary<int, int> smbusWords = new Dictionary<int, int>
        {
            { 0x09, 11400 },                            // voltage, mV
            { 0x0a, 700 },                              // current, mA
            { 0x10, 4600 },                             // full charge capacity
            { 0x16, 0x0080 },                           // battery status
            { 0x17, 120 },                              // cycle count
            { 0x18, 5000 },                             // design capacity
            { 0x1b, 15 + 6 * 32 + (2024 - 1980) * 512 } // manufacture date 2024-06-15
        };
        private static readonly Dictionary<int, int[]> smbusBlocks = new Dictionary<int, int[]>
        {
            { 0x53, new int[4] },                       // permanent failure status
            { 0x54, new int[4] }                        // operation status
        };

        static SimulatedEC()
        {
            ram[0x30] = 0x01;
        }

        public static byte Read(int address)
        {
            lock (syncRoot)
            {
                return ram[address & 0xFF];
            }
        }

        public static void Write(int address, byte value)
        {
            lock (syncRoot)
            {
                ram[address & 0xFF] = value;
            }
        }

        /// <summary>
        /// Returns -1 for a word the battery does not hold.
        /// </summary>
        public static int ReadWord(int command)
        {
            lock (syncRoot)
            {
                if (command == 0x0d)
                {
                    int charge = relativeStateOfCharge;
                    if ((ram[0xBF] & 0x01) != 0)
                    {
                        relativeStateOfCharge = System.Math.Max(0, charge - 1);
                    }
                    else
                    {
                        relativeStateOfCharge = System.Math.Min(100, charge + 1);
                    }
                    return charge;
                }
                int value;
                return smbusWords.TryGetValue(command, out value) ? value : -1;
            }
        }

        /// <summary>
        /// Returns an empty array for a block the battery does not hold.
        /// </summary>
        public static int[] ReadBlock(int command)
        {
            int[] block;
            return smbusBlocks.TryGetValue(command, out block) ? (int[])block.Clone() : new int[0];
        }
    }
}
