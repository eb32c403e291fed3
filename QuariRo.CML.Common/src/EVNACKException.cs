/*
 * Exception thrown by the packet parsers when an item tag is not recognised. It carries that tag
 * and the event number parsed before it; the event number is 0 if none was read or the
 * one-argument constructor is used.
 */
using System;

namespace QuariRo.CML.Common
{
    public class EVNACKException : Exception
    {
        private UInt32 m_eventNum;
        private byte m_unknownTag;

        public byte UnknownTag
        {
            get { return m_unknownTag; }
        }
        public UInt32 EventNum
        {
            get { return m_eventNum; }
        }

        public EVNACKException(byte unknownTag)
        {
            m_unknownTag = unknownTag;
        }

        public EVNACKException(UInt32 eventNum, byte unknownTag)
        {
            m_eventNum = eventNum;
            m_unknownTag = unknownTag;
        }
    }
}
