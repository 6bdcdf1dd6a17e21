/*
 * Drives the login flow against a local chat listener: joining a channel, retrying, the countdown
 * on the code panel, code checks from chat messages, and joining the overlay server from an
 * encrypted address posted in chat. Time passes through Seconds and Frames, chat lines go in
 * through Say and Deliver, and what the app sends is read back line by line.
 */
using System.Text;
using DUCK.Crypto;
using MLAPI;
using MLAPI.Transports.UNET;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ChatFlowTests : ChatTest
{
    [Fact]
    public void TriesThreeTimesThreeSecondsApartWithTheButtonGreyedOut()
    {
        // The listener never answers in this test, so the join is never confirmed and the attempts
        // run out.
        BuildScene("127.0.0.1", chat.Port);
        actions.Run("type ChannelInput streamer");
        actions.Run("click ConnectButton");
        Assert.False(Find<Button>("ConnectButton").interactable);
        // Attempts 2 and 3 show at about 3 and 6 seconds, and the button comes back once the third
        // has waited its 3 seconds, about 9.1 seconds in.
        Seconds(3.1f);
        Assert.Contains("Trying to connect to Twitch chat of streamer (attempt 2/3)", ToastTexts());
        Seconds(3);
        Assert.Contains("Trying to connect to Twitch chat of streamer (attempt 3/3)", ToastTexts());
        Assert.False(Find<Button>("ConnectButton").interactable);
        Seconds(3);
        Assert.True(Find<Button>("ConnectButton").interactable);
        Assert.Null(GameObject.Find("CodePanel"));
    }

    [Fact]
    public void SendsTheLoginFirstAndAnswersPing()
    {
        Join();
        Assert.Equal(new[] { "PASS oauth:YOUR_OAUTH_TOKEN", "NICK StreamOverlayCompanion", "USER StreamOverlayCompanion 8 * :StreamOverlayCompanion", "JOIN #streamer" }, firstLines);
        Deliver("PING :tmi.twitch.tv");
        Assert.Equal("PONG :tmi.twitch.tv", chat.ReadLine());
        Deliver("PING :tmi.twitch.tv\r\nPING :tmi.twitch.tv");
        Assert.Equal(new[] { "PONG :tmi.twitch.tv", "PONG :tmi.twitch.tv" }, new[] { chat.ReadLine(), chat.ReadLine() });
    }

    [Fact]
    public void CountdownReddensAndGrowsThenBringsTheLoginPanelBack()
    {
        Join();
        Text timer = Find<Text>("CodeTimer");
        Assert.Equal(("20", 18), (timer.text, timer.fontSize));
        Assert.Equal(Color.black, timer.color);
        Seconds(15.5f);
        // Over 15.5 seconds the count falls from 20 to 5 while the font grows from 18 to 27 and
        // the colour turns red.
        Assert.Equal(("5", 27), (timer.text, timer.fontSize));
        Assert.True(timer.color.r > 0.5f && timer.color.g == 0);
        Seconds(4.6f);
        Assert.NotNull(GameObject.Find("LoginPanel"));
        Assert.Null(GameObject.Find("CodePanel"));
        // ReadLine gives null at end of stream, so this shows the app has closed its chat
        // connection.
        Assert.Null(chat.ReadLine());
    }

    [Fact]
    public void CancelStopsTheCountdownAndTheChat()
    {
        Join();
        actions.Run("click CancelButton");
        Assert.NotNull(GameObject.Find("LoginPanel"));
        Assert.Null(GameObject.Find("CodePanel"));
        Assert.Null(chat.ReadLine());
    }

    [Fact]
    public void OnlyTheCodeVerifiesTheViewerAndStopsTheCountdown()
    {
        Join();
        Say("viewer", "hello");
        Assert.NotNull(GameObject.Find("CodePanel"));
        Say("viewer", code);
        Assert.Null(GameObject.Find("CodePanel"));
        Assert.EndsWith("PRIVMSG #streamer :viewer successfully connected via Stream Overlay Companion.", chat.ReadLine());
        Assert.Contains("Successfully verified code. You will try to connect as viewer.", ToastTexts());
        Say("mallory", code);
        // A second viewer sending the same code is not verified once the first has been.
        Assert.DoesNotContain("Successfully verified code. You will try to connect as mallory.", ToastTexts());
        // 21 seconds outlasts the 20-second countdown, so the login panel staying away shows the
        // countdown was stopped.
        Seconds(21);
        Assert.Null(GameObject.Find("LoginPanel"));
    }

    [Fact]
    public void JoinsTheOverlayServerFromTheEncryptedAddressAndReturnsOnDisconnect()
    {
        Join();
        Say("viewer", code);
        SimpleAESEncryption.AESEncryptedText address = SimpleAESEncryption.Encrypt("127.0.0.1:7777", code);
        // The overlay message is an ampersand, then the ciphertext and IV encrypted with the code
        // as password; the decrypted host and port become the transport's address.
        Say("overlay", "&" + address.EncryptedText + " " + address.IV);
        UNetTransport transport = Find<UNetTransport>("NetworkManager");
        Assert.Equal(("127.0.0.1", 7777), (transport.ConnectAddress, transport.ConnectPort));
        // The verified viewer's name is what goes out as connection data.
        Assert.Equal("viewer", Encoding.ASCII.GetString(NetworkManager.Singleton.NetworkConfig.ConnectionData));
        Assert.True(NetworkManager.Singleton.IsConnectedClient);
        Assert.Contains("Successfully connected to Stream Overlay server with client id 1", ToastTexts());

        actions.Run("drop");
        Assert.NotNull(GameObject.Find("LoginPanel"));
        Assert.Contains("Disconnected from Stream Overlay server", ToastTexts());
    }

    [Fact]
    public void IgnoresTheAddressBeforeVerification()
    {
        Join();
        SimpleAESEncryption.AESEncryptedText address = SimpleAESEncryption.Encrypt("127.0.0.1:7777", code);
        Say("overlay", "&" + address.EncryptedText + " " + address.IV);
        Assert.False(NetworkManager.Singleton.IsClient);
    }
}
