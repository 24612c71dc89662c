using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Network;

/// <summary>
/// The LAN test network's transport, on this machine's sockets. The host (ServerConfig.listenPort)
/// listens on the configured port for tcp and on the next port for udp; a client connects to them.
/// Messages go to every peer, a line each on tcp, a datagram each on udp; ListenNetwork hands each
/// arrived message to the handler registered for its id.
/// </summary>
public static class NTHandlerServer
{
    private static readonly Dictionary<short, Action<NetMessageTEST>> _handlers = new Dictionary<short, Action<NetMessageTEST>>();
    private static readonly List<TcpClient> _peers = new List<TcpClient>();
    private static readonly Dictionary<TcpClient, StringBuilder> _received = new Dictionary<TcpClient, StringBuilder>();
    private static readonly List<IPEndPoint> _udpPeers = new List<IPEndPoint>();
    private static TcpListener _listener;
    private static UdpClient _udp;
    private static IPEndPoint _server;
    private static int _sockets;

    public static void Init()
    {
        CleanData();
    }

    /// <summary>
    /// The host opens its listeners; a client its udp socket, on any local address. Returns the socket's id.
    /// </summary>
    public static int SetupSocket(ServerConfig config)
    {
        IPAddress address = Dns.GetHostAddresses(config.GetAddress())[0];
        if (config.listenPort)
        {
            _listener = new TcpListener(address, config.GetPort());
            _listener.Start();
            _udp = new UdpClient(new IPEndPoint(address, config.GetPort() + 1));
        }
        else
        {
            _udp = new UdpClient(0, address.AddressFamily);
        }
        return ++_sockets;
    }

    public static void ConnectToServer(ServerConfig config, int socketId)
    {
        IPAddress address = Dns.GetHostAddresses(config.GetAddress())[0];
        TcpClient client = new TcpClient(address.AddressFamily);
        client.Connect(address, config.GetPort());
        Add(client);
        _server = new IPEndPoint(address, config.GetPort() + 1);
        // The first datagram makes this client known to the host's udp socket.
        byte[] hello = Encoding.ASCII.GetBytes("-1|");
        _udp.Send(hello, hello.Length, _server);
    }

    public static void RegisterMessageHandler(short msgId, Action<NetMessageTEST> handler)
    {
        _handlers[msgId] = handler;
    }

    public static void UnregisterAllMessageHandlers()
    {
        _handlers.Clear();
    }

    public static void CleanData()
    {
        UnregisterAllMessageHandlers();
        foreach (TcpClient peer in _peers)
            peer.Close();
        _peers.Clear();
        _received.Clear();
        _udpPeers.Clear();
        _listener?.Stop();
        _listener = null;
        _udp?.Close();
        _udp = null;
        _server = null;
    }

    public static void SendMessageToAll(string data, int channel)
    {
        if (channel == ServerConfig.udpChannel && _udp != null)
        {
            byte[] datagram = Encoding.ASCII.GetBytes(data);
            foreach (IPEndPoint peer in _server != null ? new List<IPEndPoint> { _server } : _udpPeers)
                _udp.Send(datagram, datagram.Length, peer);
            return;
        }
        byte[] line = Encoding.ASCII.GetBytes(data + "\n");
        foreach (TcpClient peer in _peers)
        {
            if (peer.Connected)
                peer.GetStream().Write(line, 0, line.Length);
        }
    }

    /// <summary>
    /// Takes in new peers and every message that has arrived, without waiting.
    /// </summary>
    public static void ListenNetwork()
    {
        while (_listener != null && _listener.Pending())
        {
            TcpClient peer = _listener.AcceptTcpClient();
            Add(peer);
            UnityEngine.Debug.Log("LAN client joined from " + peer.Client.RemoteEndPoint);
        }
        for (int i = 0; i < _peers.Count; i++)
        {
            TcpClient peer = _peers[i];
            if (!peer.Connected || peer.Available == 0)
                continue;
            byte[] buffer = new byte[peer.Available];
            int read = peer.GetStream().Read(buffer, 0, buffer.Length);
            StringBuilder text = _received[peer].Append(Encoding.ASCII.GetString(buffer, 0, read));
            string all = text.ToString();
            int end = all.LastIndexOf('\n');
            if (end < 0)
                continue;
            text.Remove(0, end + 1);
            foreach (string message in all.Substring(0, end).Split('\n'))
                Hand(message, i);
        }
        while (_udp != null && _udp.Available > 0)
        {
            IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
            string message = Encoding.ASCII.GetString(_udp.Receive(ref from));
            if (_server == null && !_udpPeers.Contains(from))
                _udpPeers.Add(from);
            Hand(message, -1);
        }
    }

    private static void Add(TcpClient peer)
    {
        _peers.Add(peer);
        _received[peer] = new StringBuilder();
    }

    private static void Hand(string message, int connectionId)
    {
        short msgId = new NetReader(true, 0).ReadShort(message);
        Action<NetMessageTEST> handler;
        if (_handlers.TryGetValue(msgId, out handler))
            handler(new NetMessageTEST(message, connectionId));
    }
}
