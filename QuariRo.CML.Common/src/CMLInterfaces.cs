/*
 * Contracts for framed packets and for commands. COMMAND.ToByteArray writes a command's tag, then
 * its type, parameter, value and result only where the flags and enum values call for them.
 */
using System;

namespace QuariRo.CML.Common
{
    public interface ICMLCommand
    {
        CMLCommand CommandTag { get; }
        CMLCommandType CommandType { get; }
        CMLCommandResult CommandResult { get; }
        Boolean HasParam { get; }
        Boolean HasValue { get; }

        byte[] ParamToByteArray();
        byte[] ValueToByteArray();
        byte[] ToByteArray();
        object GetParam();
        object GetValue();
    }

    public interface ICMLPacket
    {
        byte[] ToByteArray();
    }
}
