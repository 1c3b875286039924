namespace HMITicket.Hardware
{
    /// <summary>
    /// Tells which reader produced a card token, with two Wiegand channels and two RS232 channels.
    /// </summary>
    public enum TokenOrigin
    {
        WIEGAND_A,
        WIEGAND_B,
        RS232A,
        RS232B
    }

    public enum LockType
    {
        Lock,
        Unlock,
        UnlockAutoLock,
        UnlockTimeout
    }

    public enum PanelOp
    {
        Reset,
        Restart,
        SetNumber,
        Test,
        Stop
    }

    public enum DeviceType
    {
        I2C,
        Modbus
    }

    /// <summary>
    /// Identifies which of the two digital inputs changed.
    /// </summary>
    public enum DINOrigin
    {
        DIN0,
        DIN1
    }

    /// <summary>
    /// Level of a digital input as the board sends it: 0 or 1.
    /// </summary>
    public enum PinState
    {
        LOW,
        HIGH
    }
}
