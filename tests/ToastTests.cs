using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ToastTests : SceneTest
{
    [Fact]
    public void KeepsAtMostSixTheOldestLeavingFirst()
    {
        for (int i = 0; i < 7; i++) Toaster.Toast("toast " + i);
        Frames(3);
        Assert.Equal(Enumerable.Range(1, 6).Select(i => "toast " + i), ToastTexts());
    }

    [Fact]
    public void GrowsLivesFifteenSecondsAndATapDismissesIt()
    {
        Toaster.Toast("first");
        Seconds(1);
        LayoutElement icon = GameObject.Find("Toast (first)").transform.GetChild(0).GetComponent<LayoutElement>();
        Assert.Equal(64f, icon.preferredHeight);
        Seconds(14.2f);
        Assert.True(icon.preferredHeight < 64f);
        Seconds(0.6f);
        Assert.Null(GameObject.Find("Toast (first)"));

        Toaster.Toast("second");
        Frames(1);
        actions.Run("click Toast (second)");
        Frames(3);
        Assert.Empty(ToastTexts());
    }

    [Fact]
    public void ShowsItsSpriteAndLocalizeReappliesTheText()
    {
        Sprite sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0, 0), 100);
        Toaster.Toast(sprite, "with icon");
        Toast toast = GameObject.Find("Toast (with icon)").GetComponent<Toast>();
        Assert.Same(sprite, toast.GetComponentInChildren<Image>().sprite);
        toast.GetComponentInChildren<Text>().text = "";
        Find<Toaster>("Toaster").Localize();
        Assert.Equal("with icon", toast.GetComponentInChildren<Text>().text);
    }
}
