namespace QuariRo.CML.Common
{
    /// <summary>
    /// Top-level message tags, written as the first byte of every framed message.
    /// </summary>
    public enum CMLEventTag
    {
        NO_TAG        = 0x00,
        ACCOUNT       = 0x01,
        EVACK         = 0x02,
        EVNACK        = 0x03,
        PING          = 0x04,
        COMMAND       = 0x0F,
        SETTING       = 0x10,
        PANEL_EVENT   = 0x46,
        EVMAN         = 0x51
    }

    /// <summary>
    /// Command tags inside a COMMAND message; COMMAND.FromByteArray decodes only TIME and PING.
    /// </summary>
    public enum CMLCommand
    {
        TIME = 0x0F,
        PING = 0x14,
        SC_ARM_DISARM = 0x3C,
        MOBILE_APP_ARM_DISARM_CODE = 0x43, // отправка кода для мобильного приложения
        ACT_ON_OC = 0x47
    }

    public enum CMLCommandType
    {
        /// <summary>
        /// NoCommandType is a marker that suppresses the type subfield; it is never sent.
        /// </summary>
        NoCommandType = 0xCC,
        Get = 0x00,
        Set = 0xFF
    }
    public enum CMLCommandResult
    {
        /// <summary>
        /// NoResult is a marker that suppresses the result subfield; -1 is never sent.
        /// </summary>
        NoResult = -1,
        OK = 0,
        ERROR = 1
    }

    public enum CMLSetting
    {
        SECURITY = 0x28, // 0x28
        ARM_ALLOWED     = 0x00
    }

    public enum CMLSettingOperationType
    {
        SET = 0x08,
        GET = 0x09,
        SAVE = 0x0A
    }
}
