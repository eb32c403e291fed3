/*
 * Per-device state that NemanEventSource keeps for one remote endpoint: its numbering, two flags
 * and three timestamps. The timestamps are guarded by a private lock, so threads see whole values.
 * ValidEventDateTime changes its own stored value on every read.
 */
using System;
using System.Net;

namespace QuariRo.Neman.Network
{
    public class NemanDevice
    {
        /// <summary>
        /// Last activity starts at construction time and IsFirstMessage starts true; the event
        /// source is kept as a back-reference.
        /// </summary>
        public NemanDevice(IPEndPoint endpoint, NemanEventSource eventSource)
        {
            this.Endpoint = endpoint;
            this._lastActivityDateTime = DateTime.Now;
            this._locker = new object();
            this.IsFirstMessage = true;
            this.EventSource = eventSource;
        }

        #region Public members

        /// <summary>
        /// Конечная точка в Систиме
        /// </summary>
        public IPEndPoint Endpoint { get; private set; }

        /// <summary>
        /// Источник собыитй
        /// </summary>
        public NemanEventSource EventSource { get; private set; }

        /// <summary>
        /// Признак первого сообщения
        /// </summary>
        public bool IsFirstMessage { get; set; }

        /// <summary>
        /// Признак несовпадения номеров контроллера в конфигурации и в сообщении
        /// </summary>
        public bool IsServerIdMismatch { get; set; }

        /// <summary>
        /// Последнее событие от устройства
        /// </summary>
        public DateTime LastActivity
        {
            get
            {
                DateTime lastActivity;
                lock (this._locker)
                {
                    lastActivity = this._lastActivityDateTime;
                }
                return lastActivity;
            }
            set
            {
                lock (this._locker)
                {
                    this._lastActivityDateTime = value;
                }
            }
        }

        public DateTime LastEventDateTime
        {
            get
            {
                DateTime lastEventDateTime;
                lock (this._locker)
                {
                    lastEventDateTime = this._lastEventDateTime;
                }
                return lastEventDateTime;
            }
            set
            {
                lock (this._locker)
                {
                    this._lastEventDateTime = value;
                }
            }
        }

        public uint ObjectNumber { get; set; }

        public uint ObjectNumberShift { get; set; }

        /// <summary>
        /// Object number plus shift, so 5 + 100 gives 105; the sum is a uint and wraps past
        /// uint.MaxValue when overflow checking is off.
        /// </summary>
        public uint ShiftedObjectNumber
        {
            get { return this.ObjectNumber + this.ObjectNumberShift; }
        }

        /// <summary>
        /// Each read advances the stored value by one second and clamps it to the current time, so
        /// successive reads return times one second apart until they catch up with now. For
        /// example, a device created at 12:00:00 starts from 11:50:00 and its first two reads give
        /// 11:50:01 and 11:50:02. Once the stored value reaches now, every read returns
        /// DateTime.Now.
        /// </summary>
        public DateTime ValidEventDateTime
        {
            get
            {
                DateTime validEventDateTime;
                lock (this._locker)
                {
                    // Увеличиваем время последнего допустимого события на. 1 секунду
                    // и возвращаем его
                    this._validEventDateTime = this._validEventDateTime.AddSeconds(1);
                    if (this._validEventDateTime > DateTime.Now)
                    {
                        this._validEventDateTime = DateTime.Now;
                    }
                    validEventDateTime = this._validEventDateTime;
                }
                return validEventDateTime;
            }
        }

        #endregion Public members

        #region Internal API

        private DateTime _lastActivityDateTime;
        /// <summary>
        /// Starts one year before construction until a caller sets it.
        /// </summary>
        private DateTime _lastEventDateTime = DateTime.Now.AddYears(-1);

        private object _locker;

        /// <summary>
        /// Последнее допустимое событие, помечаемое как достоверное в будущем,
        /// чтобы инвалидировать события, полученные после разрыва связи
        /// </summary>
        private DateTime _validEventDateTime = DateTime.Now.AddMinutes(-10);

        #endregion Internal API
    }
}
