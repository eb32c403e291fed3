/*
 * Lock-guarded FIFO of encoded event frames waiting to be sent. A sender peeks at the head with
 * TryGetEvent and drops it with RemoveLastEvent only after confirmation, so an unconfirmed head is
 * sent again. RemoveLastEvent removes the oldest frame, not the newest.
 */
using System.Collections.Generic;

namespace QuariRo.Common.EvMan
{
  public class EvManEvents
  {
    private readonly Queue<byte[]> Events = new Queue<byte[]>();
    private readonly object Lock = new object();

    public void AddEvent(byte[] evenBytes)
    {
      lock (Lock)
      {
        Events.Enqueue(evenBytes);
      }
    }

    public int Count
    {
      get { return Events.Count; }
    }

    public bool HasEvents()
    {
      return Events.Count > 0;
    }

    /// <summary>
    /// Returns true even when the queue was already empty and nothing was removed.
    /// </summary>
    public bool RemoveLastEvent()
    {
      try
      {
        lock (Lock)
        {
          if (Events.Count > 0)
          {
            Events.Dequeue();
          }
        }
        return true;
      }
      catch { return false; }
    }

    public bool TryGetEvent(out byte[] eventBytes)
    {
      if (Events.Count <= 0)
      {
        eventBytes = null;
        return false;
      }

      lock (Lock)
      {
        try
        {
          // Peek leaves the frame queued, so calling again returns the same head until it is
          // removed.
          eventBytes = Events.Peek();
          return true;
        }
        catch
        {
          eventBytes = null;
          return false;
        }
      }
    }
  }
}
