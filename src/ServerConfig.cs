using System;

/// <summary>
/// Settings of the LAN test network. listenPort set makes this process the host, listening on
/// port; autoConnectToThisServer makes it a client of address and port. The address and port can
/// also come from the settings TEST_NETWORK_ADDRESS and TEST_NETWORK_PORT.
/// </summary>
[Serializable]
public class ServerConfig
{
    public static int tcpChannel = 0;
    public static int udpChannel = 1;

    public bool listenPort;
    public bool autoConnectToThisServer;
    public string address = "localhost";
    public int port = 7777;

    public string GetAddress()
    {
        return Environment.GetEnvironmentVariable("TEST_NETWORK_ADDRESS") ?? address;
    }

    public int GetPort()
    {
        string value = Environment.GetEnvironmentVariable("TEST_NETWORK_PORT");
        return value != null ? int.Parse(value) : port;
    }
}
