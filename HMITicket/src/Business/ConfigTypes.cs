/*
 * Names of the board's settings: input types, polarities and modes, output modes and card byte
 * order. Two of the enums are flag sets whose members are single bits, so they can be combined,
 * and OutActivation.ALL holds every output bit.
 */
namespace HMITicket.Business;

public enum BoardMode
{
}

public enum InType
{
    REX,
    PHOTOCELL
}

public enum InPolarity
{
    POSITIVE,
    NEGATIVE
}

public enum InMode
{
    IN,
    OUT,
    BOTH
}

public enum OutMode
{
    ALWAYS,
    AUTHORIZED,
    DENIED
}

[Flags]
public enum ReaderActivation
{
    RS232A = 1,
    RS232B = 2,
    WIEGAND_A = 4,
    WIEGAND_B = 8,
    DIN_A = 16,
    DIN_B = 32
}

[Flags]
public enum OutActivation
{
    NONE = 0,
    DOUT = 1,
    RELAY1 = 2,
    RELAY2 = 4,
    RELAY3 = 8,
    RELAY4 = 16,
    RELAY5 = 32,
    ALL = DOUT | RELAY1 | RELAY2 | RELAY3 | RELAY4 | RELAY5
}

public enum CardByteOrder
{
    NORMAL,
    REVERSED
}
