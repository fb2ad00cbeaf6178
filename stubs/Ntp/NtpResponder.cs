// Stands in for a public NTP server: an SNTP responder on 127.0.0.1 that answers with this machine's clock.
using System;
using System.Buffers.Binary;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Ntp
{
    public class NtpResponder
    {
        private static readonly DateTime NtpEpoch = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private UdpClient udp;

        /// <summary>Binds a free UDP port on 127.0.0.1, answers on a background thread and returns the port.</summary>
        public int Start()
        {
            udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            UdpClient socket = udp;
            new Thread(() => Serve(socket)) { IsBackground = true, Name = "NtpResponder" }.Start();
            return ((IPEndPoint)socket.Client.LocalEndPoint).Port;
        }

        public void Stop()
        {
            if (udp != null)
                udp.Close();
            udp = null;
        }

        private static void Serve(UdpClient socket)
        {
            while (true)
            {
                IPEndPoint from = null;
                byte[] request;
                try
                {
                    request = socket.Receive(ref from);
                }
                catch (SocketException e) when (e.SocketErrorCode == SocketError.ConnectionReset)
                {
                    continue;
                }
                catch (Exception)
                {
                    return; // closed by Stop
                }
                // Only client requests (mode 3) of at least the 48-byte header get an answer.
                if (request.Length < 48 || (request[0] & 7) != 3)
                    continue;
                DateTime received = DateTime.UtcNow;

                byte[] reply = new byte[48];
                reply[0] = (byte)((request[0] & 0x38) | 4); // no leap warning, the client's version, mode 4 (server)
                reply[1] = 1;                                 // stratum 1: a primary reference
                reply[2] = request[2];                        // poll interval as asked
                reply[3] = unchecked((byte)-20);              // precision about a microsecond
                reply[12] = (byte)'L'; reply[13] = (byte)'O'; reply[14] = (byte)'C'; reply[15] = (byte)'L';
                WriteTimestamp(reply, 16, received);             // reference
                Array.Copy(request, 40, reply, 24, 8);           // originate = the request's transmit
                WriteTimestamp(reply, 32, received);             // receive
                WriteTimestamp(reply, 40, DateTime.UtcNow);      // transmit
                try
                {
                    socket.Send(reply, reply.Length, from);
                }
                catch (SocketException)
                {
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
            }
        }

        private static void WriteTimestamp(byte[] buffer, int offset, DateTime utc)
        {
            long ticks = (utc - NtpEpoch).Ticks;
            BinaryPrimitives.WriteUInt32BigEndian(buffer.AsSpan(offset), (uint)(ticks / TimeSpan.TicksPerSecond));
            BinaryPrimitives.WriteUInt32BigEndian(buffer.AsSpan(offset + 4), (uint)(((ticks % TimeSpan.TicksPerSecond) << 32) / TimeSpan.TicksPerSecond));
        }
    }
}
