using System;
using System.IO;
using System.Linq;
using Xunit;

public class DebugTests : SceneTest
{
    [Fact]
    public void TestLogsTheDecryptedAddressAndTestToastToasts()
    {
        StringWriter log = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(log);
        try
        {
            actions.Run("send StreamOverlayCompanionController Test");
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Equal("192.168.0.27:7777", log.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries).Last().Trim());
        actions.Run("send StreamOverlayCompanionController TestToast");
        Assert.Contains("Testing the toaster!", ToastTexts());
    }
}
