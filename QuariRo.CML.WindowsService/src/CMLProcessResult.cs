/*
 * Holds the outcome of handling one CML message: the reply bytes to send back, a success flag, a
 * log text, the decoded message object if one is attached, and whether the text should be logged.
 * The shorter constructors fill in the rest: when writeToLog is left out it is true, and when the
 * event is left out it is null.
 */
namespace QuariRo.CML.WindowsService
{
    /// <summary>
    /// Результат обработки сообщения
    /// </summary>
    public struct CMLProcessResult
    {
        #region Поля

        /// <summary>
        /// Результат
        /// </summary>
        public readonly byte[] ResultBytes;

        /// <summary>
        /// Успех/неуспех
        /// </summary>
        public readonly bool Success;

        /// <summary>
        /// Сообщение
        /// </summary>
        public readonly string Message;

        /// <summary>
        /// Структура события CML
        /// </summary>
        public readonly object EventDetails;

        /// <summary>
        /// Записывать в лог
        /// </summary>
        public readonly bool WriteToLog;

        #endregion Поля

        public CMLProcessResult(bool success, byte[] resultBytes, string message, bool writeToLog, object CMLEvent)
        {
            ResultBytes = resultBytes;

            Success = success;

            Message = message;

            EventDetails = CMLEvent;

            WriteToLog = writeToLog;
        }

        /// <summary>
        /// Used when the result carries no decoded message object.
        /// </summary>
        public CMLProcessResult(bool success, byte[] resultBytes, string message, bool writeToLog)
            : this(success, resultBytes, message, writeToLog, null)
        {
        }

        /// <summary>
        /// Logs by default and attaches nothing; used for plain acknowledgements and failures.
        /// </summary>
        public CMLProcessResult(bool success, byte[] resultBytes, string message)
            : this(success, resultBytes, message, true, null)
        {
        }

        /// <summary>
        /// Logs by default and attaches the decoded message, as the ACCOUNT, PANEL_EVENT and
        /// detailed EVACK results do.
        /// </summary>
        public CMLProcessResult(bool success, byte[] resultBytes, string message, object CMLEvent)
            : this(success, resultBytes, message, true, CMLEvent)
        {
        }
    }
}
