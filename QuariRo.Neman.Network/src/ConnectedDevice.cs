/*
 * Holds one accepted TCP client with the receive buffer that the server's asynchronous reads fill.
 * The server copies each read out of this buffer with GetMessage, and ClearBuffer zeroes it after
 * a failed read setup.
 */
using System.Linq;
using System.Net.Sockets;

namespace QuariRo.Neman.Network
{
    internal sealed class ConnectedDevice
    {
        #region Ctor
        
        /// <summary>
        /// Every device created this way gets a 1024-byte buffer, so one read delivers at most 1024
        /// bytes.
        /// </summary>
        public ConnectedDevice(TcpClient client)
            : this(client, 1024)
        {
        }

        private ConnectedDevice(TcpClient client, int bufferSize)
        {
            this.Client = client;
            this.Buffer = new byte[bufferSize];
        }

        #endregion

        public byte[] Buffer { get; set; }

        public TcpClient Client { get; private set; }

        /// <summary>
        /// True when the last CR (13) in the buffer is above index 0 and the last LF (10) directly
        /// follows it. For example, "AB\r\n" followed by zeros gives indexes 2 and 3, so true,
        /// while "\r\nAB" fails because its CR is at index 0. Any exception yields false.
        /// </summary>
        public bool IsReceivedCompleteMessage
        {
            get
            {
                try
                {
                    var read = this.Buffer != null && !this.Buffer.All(b => b == 0);
                    
                    var i13 = read
                            ? System.Array.FindLastIndex(this.Buffer, t => t.Equals((byte)13))
                            : -1;
                    read = read && i13 > 0;
                    var i10 = read
                                  ? System.Array.FindLastIndex(this.Buffer, t => t.Equals((byte)10))
                                  : -1;
                    read = read && i10 > 0;
                    read = read && i10 - i13 == 1;

                    return read;
                }
                catch
                {
                    return false;
                }
            }
        }

        public void ClearBuffer()
        {
            for (int i = 0; i < this.Buffer.Length; i++)
            {
                this.Buffer[i] = 0;
            }
        }

        /// <summary>
        /// Returns a copy of the first length bytes, or an empty array when length is not positive
        /// or the whole buffer is zero.
        /// </summary>
        public byte[] GetMessage(int length)
        {
            if (length <= 0 ||
                this.Buffer.Length == 0 ||
                this.Buffer.All(x => x == 0x0))
            {
                return new byte[0];
            }

            var dest = new byte[length];
            System.Array.ConstrainedCopy(this.Buffer, 0, dest, 0, length);
            return dest;
        }
    }
}
