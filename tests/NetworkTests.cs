/*
 * Tests the multiplayer paths: the Google Play Games real-time quick game, the text message
 * reader, the test transport over a real TCP socket, and LAN play between two processes or between
 * the game and a raw socket peer. The real-time tests choose the local user and the room host
 * through environment variables that are set only for the start. They replay the messages a host
 * sent into a client run and compare the giants both sides build. The LAN tests pick a free local
 * port and run the game as host or client by environment variable. They then poll the network by
 * hand, or wait on the other process's output.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using GooglePlayGames;
using Network;
using UnityEngine;
using Xunit;

public class NetworkTests
{
    /// <summary>
    /// Multiplayer, quick game, signed in as a local user; the room's host as the setting says.
    /// </summary>
    static Commands StartQuickGame(string host)
    {
        // The variables only need to last through the start, and the finally clears them even if
        // the start throws, so later tests run without them.
        Environment.SetEnvironmentVariable("GPG_LOCAL_USER", "Alice");
        Environment.SetEnvironmentVariable("GPG_ROOM_HOST", host);
        try
        {
            Commands game = Play.Start();
            game.Run("wait 0.5");
            game.Run("press MenuController.SelectMultiPlayerMenu");
            game.Run("press GPSNetworkController.CreateQuickGame");
            game.Run("wait 3");
            return game;
        }
        finally
        {
            Environment.SetEnvironmentVariable("GPG_LOCAL_USER", null);
            Environment.SetEnvironmentVariable("GPG_ROOM_HOST", null);
        }
    }

    /// <summary>
    /// The list is sorted by x so that the host's giants and a client's giants pair up by position
    /// when they are compared one to one.
    /// </summary>
    static List<PhysicObject> Giants()
    {
        return PhysicsController.Instance.GetPhysicBodies().Select(b => b.Obj).Where(o => o.Type == PlayObjectType.StarGiant).OrderBy(o => o.transform.position.x).ToList();
    }

    [Fact]
    public void AHostsMessagesBuildTheSameObjectsOnAClient()
    {
        Commands game = StartQuickGame("self");
        Assert.True(GPSNetworkController.Instance.IsHost);
        // Each giant is stored as its x and y position with its mass in z, so a single list holds
        // everything the client must reproduce.
        List<Vector3> hostGiants = Giants().Select(g => new Vector3(g.transform.position.x, g.transform.position.y, g.Body.Mass)).ToList();
        // Broadcast messages with id 1 are taken as the creations; the five-character "all: "
        // prefix is cut off so the raw message can be fed back in, and the match is expected to
        // produce one such message for each of its two giants.
        List<string> created = PlayGamesPlatform.Instance.RealTime.Sent.Where(m => m.StartsWith("all: 1|")).Select(m => m.Substring(5)).ToList();
        Assert.Equal(2, created.Count);

        // A second run as a non-host starts with no giants, so any giant that appears later comes
        // only from the replayed messages.
        game = StartQuickGame("opponent");
        Assert.False(GPSNetworkController.Instance.IsHost);
        Assert.Empty(Giants());
        foreach (string message in created)
            GPSNetworkController.Instance.OnRealTimeMessageReceived(true, "p0_opponent", Encoding.ASCII.GetBytes(message));
        game.Run("wait 0.1");

        List<PhysicObject> clientGiants = Giants();
        Assert.Equal(2, clientGiants.Count);
        for (int i = 0; i < 2; i++)
        {
            Assert.Equal(hostGiants[i].z, clientGiants[i].Body.Mass);
            // Mass must match exactly, while positions only need to fall within 0.5 units of each
            // other.
            Assert.True(((Vector2)hostGiants[i] - (Vector2)clientGiants[i].transform.position).magnitude < 0.5f);
        }
        Assert.Empty(PlayerLoop.Exceptions);
    }

    [Fact]
    public void AnUnknownMessageIdIsIgnored()
    {
        Commands game = StartQuickGame("opponent");

        // A message id that no handler knows must be dropped without any exception in the player
        // loop and without creating an object.
        GPSNetworkController.Instance.OnRealTimeMessageReceived(true, "p0_opponent", Encoding.ASCII.GetBytes("999|1|2|"));
        game.Run("wait 0.1");

        Assert.Empty(PlayerLoop.Exceptions);
        Assert.Empty(Giants());
    }

    [Fact]
    public void AnEmptyFieldLeavesTheFieldsAfterItInPlace()
    {
        NetReader reader = new NetReader();

        // With the fields "1", "" and "5", the empty middle field reads as an empty string and the
        // next read returns 5, so the reader keeps its place between calls and an empty field
        // still counts as a field.
        Assert.Equal("", reader.ReadString("1||5|"));
        Assert.Equal(5, reader.ReadInt("1||5|"));
    }

    [Fact]
    public void TheTestTransportHandsAPeersMessageToItsHandler()
    {
        Play.Start();
        ServerConfig host = new ServerConfig { listenPort = true, port = FreePort() };
        IPAddress address = Dns.GetHostAddresses(host.GetAddress())[0];
        NTHandlerServer.Init();
        NTHandlerServer.SetupSocket(host);
        List<string> received = new List<string>();
        NTHandlerServer.RegisterMessageHandler(9, message => received.Add(message.data));
        using (TcpClient peer = new TcpClient(address.AddressFamily))
        {
            peer.Connect(address, host.GetPort());
            // Two newline-ended messages are sent, with ids 9 and 7. Only id 9 has a handler, so
            // the expected result is the first line alone, with its id and trailing separator
            // kept.
            byte[] lines = Encoding.ASCII.GetBytes("9|Red|1.5|\n7|5|\n");
            peer.GetStream().Write(lines, 0, lines.Length);
            // Messages are handled only when ListenNetwork is called, so it is polled every 10 ms,
            // for about a second at most, until the handler fires.
            for (int i = 0; i < 100 && received.Count == 0; i++)
            {
                System.Threading.Thread.Sleep(10);
                NTHandlerServer.ListenNetwork();
            }
        }
        // The server state is cleared before the assertion, so it is cleared even when the
        // assertion fails.
        NTHandlerServer.CleanData();

        Assert.Equal(new[] { "9|Red|1.5|" }, received);
    }

    /// <summary>
    /// The host is a second run of the start, on this machine; this run is its client.
    /// </summary>
    [Fact]
    public void ALanClientMirrorsTheHostsGiants()
    {
        // The host process gets its own preferences file with tips turned off, as Play.Start does
        // for this process, because a tip would pause its game.
        string port = FreePort().ToString();
        string prefs = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "host-" + Guid.NewGuid() + ".txt");
        System.IO.File.WriteAllText(prefs, "Tips\t0\n");
        // The host is this same program started through dotnet, with its input and output
        // redirected so the test can send it commands and read its log.
        ProcessStartInfo start = new ProcessStartInfo("dotnet", System.IO.Path.Combine(AppContext.BaseDirectory, "Example.dll"))
            { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
        start.Environment["TEST_NETWORK"] = "host";
        start.Environment["TEST_NETWORK_PORT"] = port;
        start.Environment["PLAYERPREFS_PATH"] = prefs;
        BlockingCollection<string> log = new BlockingCollection<string>();
        using (Process host = Process.Start(start))
        {
            // Output lines are collected on a background reader into a blocking queue, which Until
            // then reads in order.
            host.OutputDataReceived += (sender, line) => { if (line.Data != null) log.Add(line.Data); };
            host.BeginOutputReadLine();
            try
            {
                host.StandardInput.WriteLine("show");
                // The host answering "show" with the version text means its menu is up, so the
                // client can start.
                Until(log, "[txt_version]");
                Environment.SetEnvironmentVariable("TEST_NETWORK", "client");
                Environment.SetEnvironmentVariable("TEST_NETWORK_PORT", port);
                Commands game;
                try { game = Play.Start(); }
                finally
                {
                    Environment.SetEnvironmentVariable("TEST_NETWORK", null);
                    Environment.SetEnvironmentVariable("TEST_NETWORK_PORT", null);
                }
                // The host is made to run frames until it logs that the client has joined; only
                // after that is the game started.
                host.StandardInput.WriteLine("wait 0.5");
                Until(log, "LAN client joined");
                host.StandardInput.WriteLine("press NetworkHandlerTEST.StartGame");
                host.StandardInput.WriteLine("wait 3");
                host.StandardInput.WriteLine("show");
                // Two StarGiant lines are taken from the host's show output, and each one gives a
                // position after " at ".
                List<string> hostGiants = new List<string> { Until(log, "StarGiant_"), Until(log, "StarGiant_") };
                game.Run("wait 3");

                List<string> clientGiants = Giants().Select(g => g.transform.position.ToString()).ToList();
                // Both sides are compared as sorted position strings, so their order does not
                // matter, but the client's positions must format exactly as the host's do.
                Assert.Equal(hostGiants.Select(line => line.Substring(line.IndexOf(" at ") + 4)).OrderBy(p => p), clientGiants.OrderBy(p => p));
                Assert.Equal(GameState.Started, GameControllerBase.State);
            }
            finally
            {
                // The host is told to quit and is killed if it has not exited within five seconds,
                // so no process outlives the test.
                host.StandardInput.WriteLine("quit");
                if (!host.WaitForExit(5000))
                    host.Kill();
            }
        }
    }

    [Fact]
    public void ALanHostSendsAGiantsNewMassAtOnce()
    {
        // This run is the LAN host, and the test itself plays the client with a raw TCP connection
        // and a UDP socket.
        int port = FreePort();
        Environment.SetEnvironmentVariable("TEST_NETWORK", "host");
        Environment.SetEnvironmentVariable("TEST_NETWORK_PORT", port.ToString());
        Commands game;
        try { game = Play.Start(); }
        finally
        {
            Environment.SetEnvironmentVariable("TEST_NETWORK", null);
            Environment.SetEnvironmentVariable("TEST_NETWORK_PORT", null);
        }
        IPAddress address = Dns.GetHostAddresses("localhost")[0];
        using (TcpClient peer = new TcpClient(address.AddressFamily))
        using (UdpClient udp = new UdpClient(0, address.AddressFamily))
        {
            peer.Connect(address, port);
            // The datagram goes to the port just after the TCP port, from the same socket that
            // later collects the host's datagrams.
            udp.Send(Encoding.ASCII.GetBytes("-1|"), 3, new IPEndPoint(address, port + 1));
            game.Run("wait 0.5");
            game.Run("press NetworkHandlerTEST.StartGame");
            game.Run("wait 3.5");
            PhysicObject giant = Giants()[0];
            // The expected update is message 4, carrying the giant's network id and the new mass
            // written as 123.
            string expected = "4|" + giant.GetComponent<NetIdentifier>().Id + "|123|";

            // No game commands run after this point, so the update is expected to go out as soon
            // as the mass is set.
            giant.Body.Mass = 123f;

            List<string> datagrams = new List<string>();
            // Datagrams are drained every 10 ms for about a second at most, stopping once the
            // expected one has arrived; any others received are kept but play no part in the
            // check.
            for (int i = 0; i < 100 && !datagrams.Contains(expected); i++)
            {
                System.Threading.Thread.Sleep(10);
                IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                while (udp.Available > 0)
                    datagrams.Add(Encoding.ASCII.GetString(udp.Receive(ref from)));
            }
            NTHandlerServer.CleanData();
            Assert.Contains(expected, datagrams);
        }
    }

    /// <summary>
    /// Returns the first logged line that starts with the text and drops every line before it, so
    /// two calls in a row return two different matching lines; if no line arrives within 20 seconds
    /// it throws a timeout.
    /// </summary>
    static string Until(BlockingCollection<string> log, string text)
    {
        string line;
        while (log.TryTake(out line, 20000))
            if (line.StartsWith(text))
                return line;
        throw new TimeoutException("the host did not log " + text);
    }

    /// <summary>
    /// Binding port 0 makes the system pick a free port; the listener is then stopped so the caller
    /// can bind that same port.
    /// </summary>
    static int FreePort()
    {
        TcpListener probe = new TcpListener(Dns.GetHostAddresses("localhost")[0], 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

}
