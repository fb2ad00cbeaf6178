using System;
using System.Buffers.Binary;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;

/// <summary>
/// Network time from an NTP server over SNTP. The server comes from the GAME_NTP_SERVER setting
/// ("host" or "host:port"). The first ask waits for its answer, since start-up reads the network time
/// at once (the first run's check-in); after that a background thread asks until an answer comes.
/// Until then Now is the device clock, which never counts as synchronized.
/// </summary>
public class NtpDateTime : SingletonMB<NtpDateTime>
{
    private const string DEFAULT_SERVER = "pool.ntp.org";
    private const int NTP_PORT = 123;
    private const int TIMEOUT_MS = 2000;
    private const int RETRY_MS = 5000;

    private static readonly DateTime ntpEpoch = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    private readonly object sync = new object();
    /// <summary>
    /// Local clock since the answer; Now moves the network time on by it.
    /// </summary>
    private readonly Stopwatch sinceAnswer = new Stopwatch();
    private DateTime answerUtc;
    /// <summary>
    /// Null until a server has answered.
    /// </summary>
    private string curServer = null;
    private volatile bool destroyed = false;

    public bool DateSynchronized
    {
        get { lock (sync) { return null != curServer; } }
    }

    public DateTime Now
    {
        get
        {
            lock (sync)
            {
                if (null == curServer)
                    return DateTime.Now;
                return (answerUtc + sinceAnswer.Elapsed).ToLocalTime();
            }
        }
    }

    public string GetCurNtpServer()
    {
        lock (sync) { return curServer; }
    }

    void Awake()
    {
        string server = Environment.GetEnvironmentVariable("GAME_NTP_SERVER");
        if (string.IsNullOrEmpty(server))
            server = DEFAULT_SERVER;

        try
        {
            if (Ask(server))
                return;
        }
        catch (Exception)
        {
        }
        new Thread(() => AskUntilAnswered(server)) { IsBackground = true, Name = "NtpDateTime" }.Start();
    }

    void OnDestroy()
    {
        destroyed = true;
    }

    private void AskUntilAnswered(string _server)
    {
        while (!destroyed)
        {
            try
            {
                if (Ask(_server))
                    return;
            }
            catch (Exception)
            {
                // No answer in time, or the name did not resolve: ask again later.
            }
            Thread.Sleep(RETRY_MS);
        }
    }

    /// <summary>
    /// One SNTP request. The reply counts when it is a server reply (mode 4, not a kiss-of-death
    /// stratum 0) to this very request (its originate stamp echoes the request's transmit stamp).
    /// </summary>
    private bool Ask(string _server)
    {
        string host = _server;
        int port = NTP_PORT;
        int colon = _server.LastIndexOf(':');
        if (0 <= colon)
        {
            host = _server.Substring(0, colon);
            port = int.Parse(_server.Substring(colon + 1));
        }

        using (UdpClient udp = new UdpClient())
        {
            udp.Client.ReceiveTimeout = TIMEOUT_MS;
            udp.Connect(host, port);

            byte[] request = new byte[48];
            request[0] = 0x23; // version 4, mode 3 (client)
            System.Random.Shared.NextBytes(request.AsSpan(40, 8));
            udp.Send(request, request.Length);

            IPEndPoint sender = null;
            byte[] reply = udp.Receive(ref sender);
            if (reply.Length < 48 || (reply[0] & 7) != 4 || reply[1] == 0 || !reply.AsSpan(24, 8).SequenceEqual(request.AsSpan(40, 8)))
                return false;

            // Transmit timestamp: seconds since 1900 and a 32-bit binary fraction, big-endian.
            long seconds = BinaryPrimitives.ReadUInt32BigEndian(reply.AsSpan(40));
            long fraction = BinaryPrimitives.ReadUInt32BigEndian(reply.AsSpan(44));
            long ticks = seconds * TimeSpan.TicksPerSecond + (fraction * TimeSpan.TicksPerSecond >> 32);

            lock (sync)
            {
                answerUtc = ntpEpoch.AddTicks(ticks);
                sinceAnswer.Restart();
                curServer = _server;
            }
            return true;
        }
    }
}
