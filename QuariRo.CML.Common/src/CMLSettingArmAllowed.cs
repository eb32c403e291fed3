/*
 * Builds the SETTING packet that sets the arm-allowed security option for one event number. The
 * value is wrapped from the inside out: first into an ARM_ALLOWED item, then a SECURITY block,
 * then a SET operation block. The event-number item and the SETTING tag with its length are
 * prefixed, and the whole is passed through ByteStaffing and closed with ByteStaffing.END.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace QuariRo.CML.Common
{
    public struct CMLSettingArmAllowed
    {
        public const byte ARM_ALLOWED = 0; // постановка разрешена
        public const byte ARM_PAYMENT_NAG = 1; // навязывание платежа
        public const byte ARM_WARN_DEBT = 2; // навязывание задолженности
        public const byte ARM_DISALLOWED_DEBT = 3; // задолженность - постановка запрещена

        private byte m_Value;
        private UInt32 m_EventNum;
        public CMLSettingArmAllowed(UInt32 eventNum, byte ArmAllowedValue)
        {
            m_EventNum = eventNum;
            m_Value = ArmAllowedValue;
        }
        public byte[] ToByteArray()
        {
            List<byte> settingsBytes = new List<byte>();
            settingsBytes.Add((byte)CMLSetting.ARM_ALLOWED);
            settingsBytes.Add(0x01); // длина - 1 байт
            settingsBytes.Add(m_Value);
            // Each length prefix counts only what has been built so far, so the insertion order
            // matters. The 0x0A, 0x00 pair added below falls outside the SET block but inside the
            // SETTING length. For example, value 3 and event 5 give 0x10, 0x0C, 0x01, 0x01, 0x05,
            // 0x08, 0x05, 0x28, 0x03, 0x00, 0x01, 0x03, 0x0A, 0x00.
            settingsBytes.InsertRange(0, CMLLengthProcessor.ProcessLengthForSending(settingsBytes.Count));
            settingsBytes.Insert(0, (byte)CMLSetting.SECURITY);
            settingsBytes.InsertRange(0, CMLLengthProcessor.ProcessLengthForSending(settingsBytes.Count));
            settingsBytes.Insert(0, (byte)CMLSettingOperationType.SET);

            settingsBytes.Add(0x0A);
            settingsBytes.Add( 0x0); //OK
            
            byte [] evNumBytes = CMLByteConverter.GetBytes(m_EventNum);

            settingsBytes.InsertRange(0, evNumBytes);
            // The event-number length is inserted as one raw byte; this works because a trimmed
            // uint is at most four bytes.
            settingsBytes.Insert(0, (byte)evNumBytes.Length);
            settingsBytes.Insert(0, (byte)CMLEventItem.EVENT_NUM); // номер события


            settingsBytes.InsertRange(0, CMLLengthProcessor.ProcessLengthForSending(settingsBytes.Count));
            settingsBytes.Insert(0, (byte)CMLEventTag.SETTING);
            List<byte> msg = new List<byte>();
            msg.AddRange(ByteStaffing.ProcessForSending(settingsBytes.ToArray()));
            msg.Add(ByteStaffing.END);
            return msg.ToArray();
        }
    }
}
