using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests : ChatTest
{
    [Fact]
    public void ShowsTheLogFilePath()
    {
        string appData = System.Environment.GetEnvironmentVariable("AppData");
        Assert.Contains("Label: " + System.IO.Path.Combine(appData, "..", "LocalLow", "DefaultCompany", "StreamOverlayCompanion", "Player.log"), GUILayout.LastControls);
    }

    [Fact]
    public void ConnectShowsAFiveLetterCodeOnceTheChatIsJoined()
    {
        Join();
        Assert.Matches(new Regex("^[A-Z]{5}$"), code);
        Assert.Null(GameObject.Find("LoginPanel"));
        Assert.True(Find<Button>("CancelButton") != null);
        Assert.Contains("Trying to connect to Twitch chat of streamer (attempt 1/3)", ToastTexts());
        Assert.Contains("Successfully connected to Twitch chat of streamer", ToastTexts());
        actions.Run("click CancelButton");
        Assert.True(Find<Button>("ConnectButton").interactable);
    }
}
