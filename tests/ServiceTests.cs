using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Qualetro;
using Qualetro.EventBusSystem;
using UnityEngine;
using Xunit;

/// <summary>
/// The event bus, the network clock against the local NTP responder, and the weighted pick.
/// </summary>
[Collection("InProcess")]
public class ServiceTests
{
    /// <summary>
    /// An event type of this test alone, so no game code listens on the static bus.
    /// </summary>
    private enum TestEvent { First, Second }

    [Fact]
    public void EventBusRunsHandlersInOrderAndRoutesPayloads()
    {
        var log = new List<string>();
        Action<TestEvent> plain = e => log.Add("plain " + e);
        Action<TestEvent, object> withParam = (e, p) => log.Add("param " + e + " " + p);
        Action<TestEvent> once = null;
        once = e => { log.Add("once " + e); EventBus.Unsubscribe(once); };
        Action<TestEvent> last = e => log.Add("last " + e);
        EventBus.Subscribe(plain);
        EventBus.Subscribe(withParam);
        EventBus.Subscribe(once);
        EventBus.Subscribe(last);
        try
        {
            // A payload reaches both kinds, in subscribing order; the handler that unsubscribes
            // while it runs does not keep the next one from running.
            EventBus.Dispatch(TestEvent.First, 7);
            Assert.Equal(new[] { "plain First", "param First 7", "once First", "last First" }, log);

            // Without a payload only the handlers without one run; the unsubscribed one is gone.
            log.Clear();
            EventBus.Dispatch(TestEvent.Second);
            Assert.Equal(new[] { "plain Second", "last Second" }, log);
        }
        finally
        {
            EventBus.Unsubscribe(plain);
            EventBus.Unsubscribe(withParam);
            EventBus.Unsubscribe(last);
        }
    }

    /// <summary>
    /// A fresh NtpDateTime asking the given server, with frames running until the check holds or
    /// the time is up.
    /// </summary>
    private static NtpDateTime AskUntil(string _server, double _seconds, Func<NtpDateTime, bool> _done)
    {
        EngineHost.Reset();
        Environment.SetEnvironmentVariable("GAME_NTP_SERVER", _server);
        NtpDateTime ntp = NtpDateTime.instance;
        var clock = Stopwatch.StartNew();
        while (!_done(ntp) && clock.Elapsed.TotalSeconds < _seconds)
        {
            EngineHost.Step(0.1f);
            System.Threading.Thread.Sleep(20);
        }
        return ntp;
    }

    private static void Forget(NtpDateTime _ntp)
    {
        UnityEngine.Object.Destroy(_ntp.gameObject);
        EngineHost.RunFrame();
        EngineHost.Reset();
        Environment.SetEnvironmentVariable("GAME_NTP_SERVER", null);
    }

    [Fact]
    public void NtpDateTimeTakesTheTimeOfTheServerThatAnswered()
    {
        var responder = new Ntp.NtpResponder();
        string server = "127.0.0.1:" + responder.Start();
        NtpDateTime ntp = AskUntil(server, 10, n => n.DateSynchronized);
        try
        {
            Assert.True(ntp.DateSynchronized);
            Assert.Equal(server, ntp.GetCurNtpServer());
            // The responder answers with this machine's clock; Now moves it on by the local clock.
            Assert.InRange((ntp.Now - DateTime.Now).Duration().TotalSeconds, 0, 1);
            Assert.Equal(DateTimeKind.Local, ntp.Now.Kind);
        }
        finally
        {
            Forget(ntp);
            responder.Stop();
        }
    }

    [Fact]
    public void NtpDateTimeIsNotSynchronizedWhileNothingAnswers()
    {
        int port;
        using (var probe = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
        {
            port = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
        }
        // Long enough for a request to be refused or time out; the device clock never counts.
        NtpDateTime ntp = AskUntil("127.0.0.1:" + port, 2.5, n => n.DateSynchronized);
        try
        {
            Assert.False(ntp.DateSynchronized);
            Assert.Null(ntp.GetCurNtpServer());
        }
        finally
        {
            Forget(ntp);
        }
    }

    [Fact]
    public void RandomPicksStayInRangeAndFollowTheWeights()
    {
        var seen = new HashSet<int>();
        var weighted = new Dictionary<int, int>();
        for (int i = 0; i < 4000; ++i)
        {
            // The maximum is excluded: callers pass a list's count, or the last value plus one.
            int plain = MathUtil.GetRandom(2, 5);
            Assert.InRange(plain, 2, 4);
            seen.Add(plain);
            // A zero weight is never picked; the offset is added to the index.
            int pick = MathUtil.GetRandom(new List<int> { 0, 3, 0, 1 }, 10);
            weighted[pick] = weighted.GetValueOrDefault(pick) + 1;
        }
        Assert.Equal(3, seen.Count);
        Assert.Equal(new[] { 11, 13 }, new SortedSet<int>(weighted.Keys));
        Assert.InRange(weighted[11], 2700, 3300);
    }
}
