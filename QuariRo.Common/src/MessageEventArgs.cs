/*
 * Carries a message text, a MessageType severity and, for errors, an exception to
 * MessageEventHandler subscribers. The text-and-type constructor builds an Exception from the text
 * when the type is Error. The exception constructors always set the type to Error.
 */
using System;

namespace QuariRo.Common
{
  public delegate void MessageEventHandler(object sender, MessageEventArgs e);

  public enum MessageType
  {
    Info,
    Warning,
    Error,

    /// <summary>
    /// These aliases share values with the three base members, so MessageType.Exception ==
    /// MessageType.Error holds and Ok cannot be told apart from Info.
    /// </summary>
    General = Info,
    Ok = Info,
    Exception = Error
  }

  public class MessageEventArgs : EventArgs
  {
    private readonly string m_message;
    private readonly MessageType m_type;
    private readonly Exception m_exception;

    public Exception Exception
    {
      get { return m_exception; }
    }
    

    public MessageType Type
    {
      get { return m_type; }
    }

    public string Message
    {
      get { return m_message; }
    }

    public MessageEventArgs(MessageType type, string message)
    {
      m_message = message;
      m_type = type;

      // Because Exception equals Error, passing MessageType.Exception also builds an exception
      // here; Info and Warning leave Exception null.
      if (m_type == MessageType.Error)
      {
        m_exception = new Exception(message);
      }
    }

    public MessageEventArgs(Exception ex)
    {
      m_message = string.Empty;
      m_type = MessageType.Error;
      m_exception = ex;
    }

    public MessageEventArgs(Exception ex, string message)
    {
      m_message = message;
      m_type = MessageType.Error;
      m_exception = ex;
    }

    
  }
}
