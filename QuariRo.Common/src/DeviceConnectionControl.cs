/*
 * Filters device connect and disconnect reports before they reach EvMan. A disconnect records the
 * device number with its time. If the same number connects again within DisconnectFilterInterval
 * seconds, the entry is dropped silently. Otherwise a ZZWF event with the original time is queued,
 * either by the 400 ms timer or by a later disconnect. A fresh connect queues ZZWE, a connect of a
 * number already connected raises OnDuplicateConnection, and both calls reject number 0.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using QuariRo.Common.EvMan;
using QuariRo.Common.Logging;

namespace QuariRo.Common
{
  public class DeviceConnectionControl
  {
    public delegate void DuplicateConnectionHandler(Guid deviceGuid, uint objectNumber);

    private readonly Timer checkTimer;
    public AndromedaLogger Logger { get; private set; }
    public EvManSender EvMan { get; private set; }

    public event DuplicateConnectionHandler OnDuplicateConnection;

    /// <summary>
    /// Maps a device number to the time of its first disconnect in the current filter window. An
    /// entry lives until a reconnect, or until the interval ends and ZZWF is queued with this
    /// stored time.
    /// </summary>
    private Dictionary<uint, DateTime> DisconnectedDevices = new Dictionary<uint, DateTime>();
    private List<uint> ConnectedDevices = new List<uint>();

    private readonly int DisconnectFilterInterval = 120; // секунд

    public DeviceConnectionControl(AndromedaLogger logger, EvManSender evMan, int disconnectFilterInterval)
    {
      Logger = logger;
      EvMan = evMan;
      DisconnectFilterInterval = disconnectFilterInterval;

      // Ticks every 400 ms from construction on and re-arms itself, so an expired entry is noticed
      // within about 0.4 s of its interval ending.
      checkTimer = Utils.CreateTimer(400, OnCheckTimer);
    }

    private void OnCheckTimer(object sender, ElapsedEventArgs e)
    {
      CheckDisconnectedDevice();
    }

    private void CheckDisconnectedDevice()
    {
      try
      {
        lock (DisconnectedDevices)
          foreach (var pair in DisconnectedDevices)
          {
            // With an interval of 120 and a disconnect stored at 10:00:00, the first tick at or
            // after 10:02:00 removes the entry and queues ZZWF stamped 10:00:00.
            if ((DateTime.Now - pair.Value).TotalSeconds >= DisconnectFilterInterval)
            {
              lock (DisconnectedDevices)
                DisconnectedDevices.Remove(pair.Key);

              EvMan.AddEvent("ZZWF", pair.Key, pair.Value);
              Logger.Info("DCC.CheckDisconnectedDevice: {0:0000} removed from disconnected", pair.Key);
              // Leaving the loop right after Remove keeps the foreach from going on over a changed
              // dictionary, so each tick clears at most one expired entry.
              break;
            }
          }
      }
      catch { }
    }

    public void DeviceConnected(Guid deviceGuid, uint objectNumber)
    {
      if (objectNumber == 0)
      {
        Logger.Error("DCC.DeviceConnected: objectNumber == 0000");
        return;
      }

      if (ConnectedDevices.Contains(objectNumber) == true)
      {
        Logger.Error("DCC.DeviceConnected: {0:0000} second connection", objectNumber);
        OnDuplicateConnection?.Invoke(deviceGuid, objectNumber);
        return;
      }

      // A reconnect within the window: no ZZWF has been sent, so no ZZWE is sent either.
      if (DisconnectedDevices.ContainsKey(objectNumber) == true)
      {
        lock (DisconnectedDevices)
          DisconnectedDevices.Remove(objectNumber);

        lock (ConnectedDevices)
          ConnectedDevices.Add(objectNumber);

        Logger.Info("DCC.DeviceConnected: {0:0000} reconnected ({1:0000})", objectNumber, ConnectedDevices.Count);
      }
      else
      {
        lock (ConnectedDevices)
          ConnectedDevices.Add(objectNumber);

        Logger.Info("DCC.DeviceConnected: {0:0000} connected ({1:0000})", objectNumber, ConnectedDevices.Count);
        EvMan.AddEvent("ZZWE", objectNumber, DateTime.Now);
      }
    }

    public void DeviceDisconnected(uint objectNumber)
    {
      if (objectNumber == 0)
      {
        Logger.Error("DCC.DeviceDisconnected: objectNumber == 0000");
        return;
      }

      if (ConnectedDevices.Contains(objectNumber) == true)
      {
        lock (ConnectedDevices)
          ConnectedDevices.Remove(objectNumber);

        Logger.Info("DCC.DeviceDisconnected: {0:0000} removed from connected ({1:0000})", objectNumber, ConnectedDevices.Count);
      }
      else
      {
        Logger.Error("DCC.DeviceDisconnected: {0:0000} not found in connected", objectNumber);
      }

      DateTime dt;

      if (DisconnectedDevices.TryGetValue(objectNumber, out dt) == true)
      {
        var timeSpan = DateTime.Now - dt;

        // Repeated disconnects inside the window are dropped. One arriving after the window sends
        // the pending ZZWF itself and returns without re-adding, so it opens no new window.
        if (timeSpan.TotalSeconds < DisconnectFilterInterval)
        {
          return; // фильтруем 2-е и последующие записи об отключении в пределах интервала фильтрации
        }

        lock (DisconnectedDevices)
          DisconnectedDevices.Remove(objectNumber);

        EvMan.AddEvent("ZZWF", objectNumber, dt);
        Logger.Info("DCC.DeviceDisconnected: {0:0000} removed from disconnected", objectNumber);
      }
      else
      {
        lock (DisconnectedDevices)
          DisconnectedDevices.Add(objectNumber, DateTime.Now);
        Logger.Info("DCC.DeviceDisconnected: {0:0000} added to disconnected", objectNumber);
      }
    }
  }
}
