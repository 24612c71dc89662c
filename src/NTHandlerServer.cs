using System;
using System.Collections.Generic;

/// <summary>
/// The LAN test network's transport: a host listens, clients connect, and each arrived message is
/// handed to the handler registered for its id.
/// </summary>
public static class NTHandlerServer
{
    private static readonly Dictionary<short, Action<NetMessageTEST>> _handlers = new Dictionary<short, Action<NetMessageTEST>>();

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
    }

    public static void Init()
    {
        throw new NotImplementedException("the LAN test network lands with #8");
    }

    public static int SetupSocket(ServerConfig config)
    {
        throw new NotImplementedException("the LAN test network lands with #8");
    }

    public static void ConnectToServer(ServerConfig config, int socketId)
    {
        throw new NotImplementedException("the LAN test network lands with #8");
    }

    public static void ListenNetwork()
    {
        throw new NotImplementedException("the LAN test network lands with #8");
    }

    public static void SendMessageToAll(string data, int channel)
    {
        throw new NotImplementedException("the LAN test network lands with #8");
    }
}
