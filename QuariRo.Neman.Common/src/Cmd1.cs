namespace QuariRo.Neman.Common
{
    using System;

    public enum Cmd1Type
    {
        UNKNOWN = 0,
        READ_ID = 1
    }

    public abstract class Cmd1
    {
        // Methods
        protected Cmd1(Cmd1Type commandType)
        {
            this.CommandType = commandType;
        }

        /// <summary>
        /// The command code is characters 1 and 2 of the message, so input shorter than three
        /// characters throws ArgumentOutOfRangeException here, outside the try.
        /// </summary>
        public static Cmd1Type GetCommandType(string message)
        {
            var commCode = message.Substring(1, 2);

            try
            {
                // Enum.Parse accepts either a member name or a numeric string, so "01" yields
                // READ_ID; it also takes numbers no member has, so those are checked.
                var commandType = (Cmd1Type)Enum.Parse(typeof(Cmd1Type), commCode);
                return Enum.IsDefined(typeof(Cmd1Type), commandType) ? commandType : Cmd1Type.UNKNOWN;
            }
            catch
            {
                // Any code that is not a defined name or number yields UNKNOWN instead of
                // throwing.
                return Cmd1Type.UNKNOWN;
            }
        }

        // Properties
        public Cmd1Type CommandType { get; private set; }
    }
}
