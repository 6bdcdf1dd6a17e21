/*
 * Checks the AES helper and string utilities, the frame-by-frame hue tinting of avatar renderers,
 * and the start buttons of the network GUI. The scene tests step frames, then read material hues
 * back through RGBToHSV and the drawn controls through GUILayout.LastControls.
 */
using System;
using System.Linq;
using DUCK.Crypto;
using UnityEngine;
using Xunit;

public class CryptoAndStringTests
{
    [Fact]
    public void EncryptsAndDecryptsWithThePasswordOnly()
    {
        SimpleAESEncryption.AESEncryptedText encrypted = SimpleAESEncryption.Encrypt("127.0.0.1:7777", "ABCDE");
        Assert.Equal("127.0.0.1:7777", SimpleAESEncryption.Decrypt(encrypted, "ABCDE"));
        string other;
        // A wrong password may either throw a CryptographicException or return other text; both
        // pass, the throw being mapped to null.
        try
        {
            other = SimpleAESEncryption.Decrypt(encrypted.EncryptedText, encrypted.IV, "ABCDF");
        }
        catch (System.Security.Cryptography.CryptographicException)
        {
            other = null;
        }
        Assert.NotEqual("127.0.0.1:7777", other);
    }

    [Fact]
    public void StringHelpersChopCapitaliseAndCombine()
    {
        // Seven characters cut in threes leave a short last piece, "g".
        Assert.Equal(new[] { "abc", "def", "g" }, UtilString.Chop("abcdefg", 3));
        Assert.Equal("Hello", UtilString.UpperFirst("hELLO"));
        Assert.Equal("a/b/c", UtilString.CombinePaths("a", "b", "c"));
        Assert.Throws<ArgumentNullException>(() => UtilString.CombinePaths(null));
    }
}

public class AvatarColorTests : SceneTest
{
    private static float Hue(Material material)
    {
        Color.RGBToHSV(material.color, out float hue, out _, out _);
        return hue;
    }

    [Fact]
    public void TintsOneMaterialAFrameShiftingTheHue()
    {
        AvatarInterface dummy = Spawn("_DUMMY");
        Renderer[] renderers = dummy.GetComponentsInChildren<Renderer>();
        Assert.Equal(3, renderers.Length);
        dummy.SetColor(Color.HSVToRGB(0.5f, 1, 1));
        // The first renderer takes the set hue at once, while the others stay white until later
        // frames, one more per frame at a higher hue, here 0.51 then 0.53.
        Assert.Equal(0.5f, Hue(renderers[0].material), 3);
        Assert.Equal(Color.white, renderers[1].material.color);
        Frames(1);
        Assert.Equal(0.51f, Hue(renderers[1].material), 3);
        Frames(1);
        Assert.Equal(0.53f, Hue(renderers[2].material), 3);
        Assert.False(dummy.isAvatarReady);
        Frames(1);
        Assert.True(dummy.isAvatarReady);

        dummy.SetColor(Color.HSVToRGB(0.995f, 1, 1));
        Frames(1);
        // 0.995 plus the 0.01 step gives 1.005, which wraps round to 0.005 instead of leaving the
        // 0..1 range.
        Assert.Equal(0.005f, Hue(renderers[1].material), 3);
        dummy.SetColor(Color.HSVToRGB(0.2f, 1, 1));
        Frames(1);
        // One frame after the new colour only the second renderer has been re-tinted, so the
        // third, reached by neither later colour, keeps 0.53.
        Assert.Equal(0.53f, Hue(renderers[2].material), 3);
    }

    [Fact]
    public void HoldsTheHueAfterASkippedIndex()
    {
        AvatarInterface owl = Spawn("OWL");
        owl.SetColor(Color.HSVToRGB(0.5f, 1, 1));
        Frames(20);
        Renderer[] torsoAndWings = owl.transform.GetChild(0).GetChild(0).GetComponentsInChildren<Renderer>();
        // On the owl the third renderer repeats the second's hue of 0.51 instead of stepping on to
        // 0.53.
        Assert.Equal(new[] { 0.5f, 0.51f, 0.51f }, torsoAndWings.Select(renderer => (float)Math.Round(Hue(renderer.material), 3)));
        Assert.True(owl.isAvatarReady);
    }
}

public class HelloWorldManagerTests : SceneTest
{
    [Fact]
    public void StartsAsHostFromItsButtonAndShowsTheMode()
    {
        Assert.Contains("Button: Host", GUILayout.LastControls);
        Assert.Contains("Button: Server", GUILayout.LastControls);
        actions.Run("gui Host");
        Frames(2);
        Assert.Contains("Label: Transport: UNetTransport", GUILayout.LastControls);
        Assert.Contains("Label: Mode: Host", GUILayout.LastControls);
        // Starting a mode replaces the start buttons with status labels.
        Assert.DoesNotContain("Button: Host", GUILayout.LastControls);
    }

    [Fact]
    public void ClientSendsItsConnectionDataAndServerShowsItsMode()
    {
        actions.Run("gui Client");
        Frames(2);
        Assert.Equal("hardcit", System.Text.Encoding.ASCII.GetString(MLAPI.NetworkManager.Singleton.NetworkConfig.ConnectionData));
        Assert.Contains("Label: Mode: Client", GUILayout.LastControls);
        BuildScene(null, 0);
        actions.Run("gui Server");
        Frames(2);
        Assert.Contains("Label: Mode: Server", GUILayout.LastControls);
    }
}
