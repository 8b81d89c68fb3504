// Stand-in for the key device's driver class that SentinelCheck calls. No key device can be had
// here: the driver initialises (status 0) and the search for a key finds none, so /CHK fails.
using System;

public class Superpro
{
    public const int SPRO_APIPACKET_SIZE = 1028;

    // Status returned when no key is attached (not 12 or 59, which mean driver faults).
    public const int SP_UNIT_NOT_FOUND = 3;

    public int RNBOsproFormatPacket(int size) { return 0; }

    public int RNBOsproInitialize() { return 0; }

    public int RNBOsproSetContactServer(string server) { return 0; }

    public int RNBOsproFindFirstUnit(ushort developerId) { return SP_UNIT_NOT_FOUND; }

    public int RNBOsproFindNextUnit() { return SP_UNIT_NOT_FOUND; }

    public int RNBOsproRead(ushort address, ref ushort data) { return SP_UNIT_NOT_FOUND; }

    public int RNBOsproWrite(ushort writePassword, ushort address, ref ushort data, ref byte accessCode) { return SP_UNIT_NOT_FOUND; }

    public int RNBOsproDecrement(ushort writePassword, ushort address) { return SP_UNIT_NOT_FOUND; }
}
