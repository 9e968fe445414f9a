namespace com.lanmeno.telvonia.IO.Messages.LANNELIASerialProtocol
{
    /// <summary>
    /// Error codes carried in an acknowledgement byte; values are fixed by the board protocol.
    /// </summary>
    public enum EnumErrorAcknowledge
    {
        /// <summary>
        /// Zero means success.
        /// </summary>
        OK = 0x00,
        IllegalCode = 0x01,
        LengthError = 0x02,
        FlashWriteError = 0x03,

        // Firmware Update
        NoCompatibleMode = 0x19, // 25
        NoSupportedMode = 0x1A,  // 26

        // System consistency error
        // Password modification required
        // (during first operation in MB appli when
        // an AC valid image is found at a known address
        // in Flash).
        PasswordRequired = 0x1B, // 27

        // Password modification control error
        PasswordChangeRequired = 0x1C, // 28
    }
}
