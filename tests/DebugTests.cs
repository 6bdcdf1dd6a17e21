/*
 * Runs two debug commands on the controller, checking that the last non-empty logged line is the
 * expected decrypted address and that a toast appears.
 */
using System;
using System.Linq;
using Xunit;

public class DebugTests : SceneTest
{
    [Fact]
    public void TestLogsTheDecryptedAddressAndTestToastToasts()
    {
        string log = Logged(() => actions.Run("send StreamOverlayCompanionController Test"));
        Assert.Equal("192.168.0.27:7777", log.Split('\n', StringSplitOptions.RemoveEmptyEntries).Last().Trim());
        actions.Run("send StreamOverlayCompanionController TestToast");
        Assert.Contains("Testing the toaster!", ToastTexts());
    }
}
