/*
 * Acts as the chat peer: it listens on a free loopback port, takes a single connection on first
 * use, and exchanges text lines over it.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

// A chat server for the tests: a TcpListener on 127.0.0.1 that the app's TwitchChat joins.
public sealed class ChatListener : IDisposable
{
    /// <summary>
    /// Port 0 lets the system pick a free port, which Port reads back after Start.
    /// </summary>
    private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
    private TcpClient client;
    private StreamReader reader;
    private StreamWriter writer;

    public ChatListener()
    {
        listener.Start();
    }

    public int Port
    {
        get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
    }

    public string ReadLine()
    {
        Accept();
        return reader.ReadLine();
    }

    public void Send(string line)
    {
        Accept();
        writer.WriteLine(line);
        writer.Flush();
    }

    private void Accept()
    {
        if (client != null) return;
        client = listener.AcceptTcpClient();
        // Reads block at most 5 seconds and then throw an IOException instead of hanging the test.
        client.ReceiveTimeout = 5000;
        reader = new StreamReader(client.GetStream());
        writer = new StreamWriter(client.GetStream());
    }

    public void Dispose()
    {
        client?.Close();
        listener.Stop();
    }
}
