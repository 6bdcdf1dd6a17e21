// Stand-in for Twitch chat: a small IRC line server on 127.0.0.1 (6667 by default). NICK names a
// client, JOIN #channel adds it to the channel, PRIVMSG goes to the channel's other clients, and
// every 10 s each client gets a PING. With --overlay address:port it also plays the overlay
// server's part in chat (not rebuilt): a message of 5 capital letters is answered in the channel
// with "&<cipher> <iv>", the address encrypted with that code.
// Usage: dotnet run --project stubs/TwitchChatServer -- [port] [--overlay address:port]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using DUCK.Crypto;

public static class Program
{
    private static readonly object gate = new object();
    private static readonly Dictionary<string, List<ChatClient>> channels = new Dictionary<string, List<ChatClient>>();
    private static readonly List<ChatClient> clients = new List<ChatClient>();
    private static string overlayAddress;

    public static void Main(string[] args)
    {
        int port = 6667;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--overlay") overlayAddress = args[++i];
            else port = int.Parse(args[i]);
        }
        TcpListener listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine("Chat server on 127.0.0.1:" + port + (overlayAddress == null ? "" : ", overlay at " + overlayAddress));
        Timer pings = new Timer(_ => Ping(), null, 10000, 10000);
        while (true)
        {
            ChatClient client = new ChatClient(listener.AcceptTcpClient());
            lock (gate) clients.Add(client);
            new Thread(() => Serve(client)) { IsBackground = true }.Start();
        }
    }

    private static void Ping()
    {
        lock (gate)
        {
            foreach (ChatClient client in clients) client.Send("PING :tmi.twitch.tv");
        }
    }

    private static void Serve(ChatClient client)
    {
        try
        {
            string line;
            while ((line = client.Reader.ReadLine()) != null)
            {
                Console.WriteLine((client.Nick ?? "?") + " > " + line);
                lock (gate) Handle(client, line);
            }
        }
        catch (IOException)
        {
        }
        lock (gate)
        {
            clients.Remove(client);
            foreach (List<ChatClient> members in channels.Values) members.Remove(client);
        }
        Console.WriteLine((client.Nick ?? "?") + " left");
    }

    private static void Handle(ChatClient client, string line)
    {
        if (line.StartsWith(":")) line = line.Substring(line.IndexOf(' ') + 1);
        string[] words = line.Split(' ', 3);
        switch (words[0])
        {
            case "NICK":
                client.Nick = words[1].ToLowerInvariant();
                break;
            case "JOIN":
                Members(words[1]).Add(client);
                // As Twitch does without the membership capability, only the joiner hears its JOIN.
                client.Send(":" + client.Nick + "!" + client.Nick + "@" + client.Nick + ".tmi.twitch.tv JOIN " + words[1]);
                break;
            case "PRIVMSG":
                string text = words[2].Substring(1);
                Say(client, words[1], text);
                if (overlayAddress != null && Regex.IsMatch(text, "^[A-Z]{5}$"))
                {
                    SimpleAESEncryption.AESEncryptedText encrypted = SimpleAESEncryption.Encrypt(overlayAddress, text);
                    Say(null, words[1], "&" + encrypted.EncryptedText + " " + encrypted.IV);
                }
                break;
        }
    }

    // From a client to the channel's others; from the overlay (null) to everyone in it.
    private static void Say(ChatClient sender, string channel, string text)
    {
        string nick = sender == null ? "overlay" : sender.Nick;
        foreach (ChatClient member in Members(channel).Where(member => member != sender))
        {
            member.Send(":" + nick + "!" + nick + "@" + nick + ".tmi.twitch.tv PRIVMSG " + channel + " :" + text);
        }
    }

    private static List<ChatClient> Members(string channel)
    {
        if (!channels.TryGetValue(channel, out List<ChatClient> members))
        {
            members = channels[channel] = new List<ChatClient>();
        }
        return members;
    }

    private sealed class ChatClient
    {
        private readonly StreamWriter writer;

        public ChatClient(TcpClient tcpClient)
        {
            Reader = new StreamReader(tcpClient.GetStream());
            writer = new StreamWriter(tcpClient.GetStream()) { AutoFlush = true };
        }

        public StreamReader Reader { get; }
        public string Nick { get; set; }

        public void Send(string line)
        {
            try
            {
                writer.WriteLine(line);
            }
            catch (IOException)
            {
            }
        }
    }
}
