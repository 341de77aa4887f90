/*
 * Byte-valued power line and battery charge states; the charge enum is a flag set, so values such
 * as Low and Charging can combine.
 */
using System;


namespace Battery
{


    public enum PowerLineStatus : byte
    {
        Offline = 0,
        Online = 1,
        Unknown = 255
    }

    [Flags()]
    public enum BatteryChargeStatus : byte
    {
        High = 1,
        Low = 2,
        Critical = 4,
        Charging = 8,
        NoSystemBattery = 128,
        Unknown = 255
    }


}
