/*
 * Builds a System.Timers.Timer with the handler attached. By default the timer starts at once and
 * auto-resets; pass start false to arm it later, or autoreset false for a one-shot.
 */
using System.Timers;

namespace QuariRo.Common
{
  public class Utils
  {
    public static Timer CreateTimer(int interval, ElapsedEventHandler handler, bool start = true, bool autoreset = true)
    {
      var timer = new Timer
      {
        Interval = interval,
        AutoReset = autoreset
      };

      timer.Elapsed += handler;

      if (start)
        timer.Start();

      return timer;
    }
  }
}
