using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

// Joins the chat of channel "streamer" through the login panel, with a ChatListener as the server.
public abstract class ChatTest : SceneTest, IDisposable
{
    // The tests hold a pool thread while they run the frames; the chat's reads complete on others.
    static ChatTest()
    {
        ThreadPool.SetMinThreads(8, 8);
    }

    protected readonly ChatListener chat = new ChatListener();
    protected readonly List<string> firstLines = new List<string>();
    protected string code;

    protected void Join()
    {
        BuildScene("127.0.0.1", chat.Port);
        actions.Run("type ChannelInput streamer");
        actions.Run("click ConnectButton");
        for (int i = 0; i < 4; i++) firstLines.Add(chat.ReadLine());
        chat.Send(":streamoverlaycompanion!streamoverlaycompanion@streamoverlaycompanion.tmi.twitch.tv JOIN #streamer");
        FramesUntil(() => GameObject.Find("CodePanel") != null);
        code = Find<Text>("CodeText").text;
    }

    protected void Say(string viewer, string message)
    {
        Deliver(":" + viewer + "!" + viewer + "@" + viewer + ".tmi.twitch.tv PRIVMSG #streamer :" + message);
    }

    // Sends a line and lets the app read it.
    protected void Deliver(string line)
    {
        chat.Send(line);
        Thread.Sleep(50);
        Frames(2);
    }

    protected static void FramesUntil(Func<bool> condition)
    {
        for (int i = 0; i < 400 && !condition(); i++)
        {
            Thread.Sleep(5);
            Frames(1);
        }
    }

    public void Dispose()
    {
        chat.Dispose();
    }
}
