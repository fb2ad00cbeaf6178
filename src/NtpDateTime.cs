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
        string _server = Environment.GetEnvironmentVariable("GAME_NTP_SERVER");
        if (string.IsNullOrEmpty(_server))
            _server = DEFAULT_SERVER;

        try
        {
            if (Ask(_server))
                return;
        }
        catch (Exception)
        {
        }
        new Thread(() => AskUntilAnswered(_server)) { IsBackground = true, Name = "NtpDateTime" }.Start();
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
        string _host = _server;
        int _port = NTP_PORT;
        int _colon = _server.LastIndexOf(':');
        if (0 <= _colon)
        {
            _host = _server.Substring(0, _colon);
            _port = int.Parse(_server.Substring(_colon + 1));
        }

        using (UdpClient _udp = new UdpClient())
        {
            _udp.Client.ReceiveTimeout = TIMEOUT_MS;
            _udp.Connect(_host, _port);

            byte[] _request = new byte[48];
            _request[0] = 0x23; // version 4, mode 3 (client)
            System.Random.Shared.NextBytes(_request.AsSpan(40, 8));
            _udp.Send(_request, _request.Length);

            IPEndPoint _from = null;
            byte[] _reply = _udp.Receive(ref _from);
            if (_reply.Length < 48 || (_reply[0] & 7) != 4 || _reply[1] == 0 || !_reply.AsSpan(24, 8).SequenceEqual(_request.AsSpan(40, 8)))
                return false;

            // Transmit timestamp: seconds since 1900 and a 32-bit binary fraction, big-endian.
            long _seconds = BinaryPrimitives.ReadUInt32BigEndian(_reply.AsSpan(40));
            long _fraction = BinaryPrimitives.ReadUInt32BigEndian(_reply.AsSpan(44));
            long _ticks = _seconds * TimeSpan.TicksPerSecond + (_fraction * TimeSpan.TicksPerSecond >> 32);

            lock (sync)
            {
                answerUtc = ntpEpoch.AddTicks(_ticks);
                sinceAnswer.Restart();
                curServer = _server;
            }
            return true;
        }
    }
}
