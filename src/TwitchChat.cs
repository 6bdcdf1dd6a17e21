/*
 * Keeps a plain IRC connection to Twitch chat for one channel and turns incoming lines into
 * callbacks. StartChat stores the channel and two callbacks, then starts a connect loop that
 * retries every second until the socket opens, logs in and joins the channel. While connected,
 * Update polls ReadChat each frame. ReadChat answers PINGs, passes chat messages on as viewer name
 * and text, and reports a JOIN line as the chat connection. StopChat closes everything and clears
 * the callbacks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;

public class TwitchChat : MonoBehaviour
{
    public delegate void OnChatConnectedDelegate();
    public delegate void OnMessageReceivedDelegate(string viewerName, string message);

    [SerializeField] private string channelName;
    [SerializeField] private string chatHost = "irc.chat.twitch.tv";
    [SerializeField] private int chatPort = 6667;

    private string chatUsername = "StreamOverlayCompanion";
    [SerializeField] private string password = "oauth:YOUR_OAUTH_TOKEN";
    private TcpClient twitchTcpClient;
    private StreamReader reader;
    private StreamWriter writer;
    /// <summary>
    /// At most one line read is pending at a time. Null means the next ReadChat starts a new read.
    /// </summary>
    private Task<string> nextLine;
    private float reconnectTime = 1.0f;
    private OnChatConnectedDelegate onChatConnected;
    private OnMessageReceivedDelegate onMessageReceivedDelegate;

    private string code;


    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Nothing is polled during connect retries or after Disconnect, since reading waits for an
        // open socket.
        if (twitchTcpClient != null && twitchTcpClient.Connected)
        {
            ReadChat();
        }
    }

    public void StartChat(string channelName, string code, OnChatConnectedDelegate onChatConnected, OnMessageReceivedDelegate onMessageReceivedDelegate)
    {
        this.channelName = channelName;
        this.code = code;
        this.onChatConnected = onChatConnected;
        this.onMessageReceivedDelegate = onMessageReceivedDelegate;
        StartCoroutine(ConnectCoroutine());
    }

    public void StopChat()
    {
        Disconnect();
        onChatConnected = null;
        onMessageReceivedDelegate = null;
    }

    private IEnumerator ConnectCoroutine()
    {
        // Closing any earlier connection first means a repeated StartChat replaces it.
        Disconnect();
        int attempt = 0;
        while (true)
        {
            Debug.Log("TwitchChat Connect: Try to connect to " + chatHost + " " + chatPort + " (attempt " + ++attempt + ")");
            try
            {
                // This TcpClient constructor connects before returning, so each attempt holds up
                // the frame until it succeeds or throws.
                twitchTcpClient = new TcpClient(chatHost, chatPort);
                reader = new StreamReader(twitchTcpClient.GetStream());
                writer = new StreamWriter(twitchTcpClient.GetStream());
                // The login and join lines are buffered and sent together by Flush.
                writer.WriteLine("PASS " + password);
                writer.WriteLine("NICK " + chatUsername);
                writer.WriteLine("USER " + chatUsername + " 8 * :" + chatUsername);
                writer.WriteLine("JOIN #" + channelName);
                writer.Flush();
                // The break sits inside the try and the wait outside it, because C# does not allow
                // yield return in a try block that has a catch.
                break;
            }
            catch (SocketException ex)
            {
                string message = "Socket exception: " + ex;
                Debug.Log(message);
                Toaster.Toast(message);
            }
            catch (Exception ex)
            {
                string message = "Unknown exception: " + ex;
                Debug.Log(message);
                Toaster.Toast(message);
            }
            yield return new WaitForSeconds(reconnectTime);
        }
    }

    private void Disconnect()
    {
        if (twitchTcpClient != null)
        {
            twitchTcpClient.Close();
            twitchTcpClient = null;
        }
        if (reader != null)
        {
            reader.Close();
            reader = null;
        }
        if (writer != null)
        {
            writer.Close();
            writer = null;
        }
        // Dropping the pending read makes the next ReadChat start on the new reader.
        nextLine = null;
    }


    private void SendIrcMessage(string message)
    {
        writer.WriteLine(message);
        writer.Flush();
    }

    private void SendPong()
    {
        // IRC servers drop clients that do not answer PINGs, so each PING gets this reply.
        SendIrcMessage("PONG :tmi.twitch.tv");
    }

    public void SendChatMessage(string message)
    {
        // Wraps the text as a PRIVMSG line to the joined channel, with a full user prefix.
        SendIrcMessage(":" + chatUsername + "!" + chatUsername + "@" + chatUsername + ".tmi.twitch.tv" + " PRIVMSG #" + channelName + " :" + message);
    }

    private void ReadChat()
    {
        // A line that the reader already holds is read at once; one still on its way waits.
        if (nextLine == null) nextLine = reader.ReadLineAsync();
        // If the read is still running or ended with null at end of stream, nothing is handled
        // this frame.
        if (nextLine.Status == TaskStatus.RanToCompletion && nextLine.Result != null)
        {
            string message = nextLine.Result;
            // Cleared so the next frame starts a new read.
            nextLine = null;
            Debug.Log(message);

            if (message.Equals("PING :tmi.twitch.tv"))
            {
                SendPong();
            }
            else if (message.Contains("PRIVMSG"))
            {
                //Get name
                string name = message.Substring(0, message.IndexOf("!", 1)).Substring(1);

                //Get message
                message = message.Substring(message.IndexOf(":", 1) + 1);

                //Invoke get message
                if (onMessageReceivedDelegate != null) onMessageReceivedDelegate(name, message);
            }
            //Joined the channel
            else if (message.Contains("JOIN"))
            {
                // Any line containing JOIN counts as joined. PRIVMSG is checked first, so a chat
                // message that mentions JOIN is still treated as a message.
                if (onChatConnected != null) onChatConnected();
            }
        }
    }
}
