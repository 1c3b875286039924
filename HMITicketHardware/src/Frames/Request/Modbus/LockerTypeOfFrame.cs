/*
 * Codes for locker frame types, grouped by high nibble: address handling 0x00–0x03, version
 * queries 0x10–0x11, lock and LED writes 0x20–0x21, input reads 0x30–0x32.
 */
namespace HMITicket.Hardware.Frames.Request.Modbus
{
    public enum LockerTypeOfFrame
    {
        AddressReset                = 0x00,
        AddressBroadcast            = 0x01,
        AddressDiscovery            = 0x02,
        AddressReassignment         = 0x03,

        GetHardwareVersion          = 0x10,
        GetFirmwareVersion          = 0x11,

        WriteLock                   = 0x20,

        WriteLED                    = 0x21,

        ReadDoor                    = 0x30,
        ReadTemperature             = 0x31,
        ReadButton                  = 0x32,

        /// <summary>
        /// 0x100 lies outside the range of a single byte.
        /// </summary>
        Unknown                     = 0x100
    }
}
