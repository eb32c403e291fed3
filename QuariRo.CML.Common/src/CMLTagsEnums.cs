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
        ACT_ON_OC = 0x47,
        // Names the command queue and its controllers use for the same tags.
        CMD_SC_ARM_DISARM = SC_ARM_DISARM,
        CMD_MOBILE_APP_ARM_DISARM_CODE = MOBILE_APP_ARM_DISARM_CODE,
        CMD_ACT_ON_OC = ACT_ON_OC,
        // Start report sent by a panel; COMMAND's parser takes a later 0x01 as a command tag.
        STARTREPORT = 0x01
    }

    public enum CMLCommandType
    {
        /// <summary>
        /// NoCommandType is a marker that suppresses the type subfield; it is never sent.
        /// </summary>
        NoCommandType = 0xCC,
        Get = 0x00,
        Set = 0xFF,
        // The queue writes 255 for any type (ALL); Current sets the current value, so it carries
        // the parameter like Set.
        ALL = Set,
        Current = Set
    }
    public enum CMLCommandResult
    {
        /// <summary>
        /// NoResult is a marker that suppresses the result subfield; -1 is never sent.
        /// </summary>
        NoResult = -1,
        OK = 0,
        ERROR = 1,
        INVPARM = 2
    }

    public enum CMLSetting
    {
        SECURITY = 0x28, // 0x28
        ARM_ALLOWED     = 0x00,
        SETTING_ARM_ALLOWED = ARM_ALLOWED
    }

    public enum CMLSettingOperationType
    {
        SET = 0x08,
        GET = 0x09,
        SAVE = 0x0A
    }

    /// <summary>
    /// Event-number item tag, first item of PING, EVACK, EVNACK, PANEL_EVENT and COMMAND.
    /// </summary>
    public enum CMLEventItem
    {
        EVENT_NUM = 0x01
    }

    /// <summary>
    /// Subfield tags inside a command block (COMMAND.ToByteArray writes the same literals).
    /// </summary>
    public enum CMLCommandFields
    {
        CMD_TYPE_TAG = 0x00,
        PARAM_TAG = 0x01,
        VALUE_TAG = 0x02,
        CMD_RESULT_TAG = 0x03
    }

    /// <summary>
    /// Item tags of ACCOUNT (login and its reply). Numbered in ACCOUNT's write order; the panel
    /// stand-in uses the same codec.
    /// </summary>
    public enum CMLAccountAndAckTag
    {
        ACCNUM = 0x01,
        TYPE = 0x02,
        TIME = 0x03,
        HWVERSION = 0x04,
        SWVERSION = 0x05,
        BUFSIZE = 0x06,
        IMEI = 0x07,
        IDC = 0x08,
        CODE = 0x09,
        CAPABILITIES = 0x0A,
        APPVERSION = 0x0B,
        CSN = 0x0C
    }
}
