/*
 * Spawns avatar prefabs by type name and checks how they place their holders and animate. The
 * checks read transforms, and read or set fields by name through Field. Frames and time steps move
 * the scene on before local positions, scales and Euler angles are compared.
 */
using System;
using UnityEngine;
using Xunit;

public class AvatarTests : SceneTest
{
    /// <summary>
    /// Compares within a distance of 0.01 because Euler angles read back from quaternions carry
    /// float rounding, so matching angles can differ slightly.
    /// </summary>
    private static void AssertClose(Vector3 expected, Vector3 actual)
    {
        Assert.True((expected - actual).magnitude < 0.01f, expected + " != " + actual);
    }

    [Fact]
    public void HoldersByBadgeTypeAndFallbacksToTheAvatar()
    {
        AvatarInterface owl = Spawn("OWL");
        owl.transform.position = new Vector3(1, 2, 3);
        // With no holders set, the menu position, speech bubble holder and poo spawn fall back to
        // the avatar's own transform, and a badge type without a holder gives null.
        Assert.Equal(owl.transform.position, owl.GetMenuPosition());
        Assert.Same(owl.transform, owl.GetSpeachBubbleHolder());
        Assert.Equal(owl.transform.position, owl.GetPooSpawn());
        Assert.Null(owl.GetBadgeHolder(StreamOverlayBadgeType.BITS));

        Transform follower = owl.transform.GetChild(0), subscriber = owl.transform.GetChild(1), bits = owl.transform.GetChild(0).GetChild(0);
        owl.SetBadgeHolder(StreamOverlayBadgeType.STREAMER, follower);
        owl.SetBadgeHolder(StreamOverlayBadgeType.SUBSCRIBER, subscriber);
        owl.SetBadgeHolder(StreamOverlayBadgeType.BITS, bits);
        // FOLLOW was never set, yet it returns the holder given for STREAMER, so those two badge
        // types share one holder.
        Assert.Same(follower, owl.GetBadgeHolder(StreamOverlayBadgeType.FOLLOW));
        Assert.Same(subscriber, owl.GetBadgeHolder(StreamOverlayBadgeType.SUBSCRIBER));
        Assert.Same(bits, owl.GetBadgeHolder(StreamOverlayBadgeType.BITS));
        owl.SetNameHolder(subscriber);
        owl.SetPooSpawnHolder(subscriber);
        subscriber.localPosition = new Vector3(0, -1, 0);
        Assert.Equal(subscriber.position, owl.GetMenuPosition());
        Assert.Equal(subscriber.position, owl.GetPooSpawn());
    }

    [Fact]
    public void OwlBlinksBreathesFlapsAndLooksAtThePointOfInterest()
    {
        AvatarInterface owl = Spawn("OWL");
        owl.SetNearestPOI(new Vector2(5, 0), new Vector2(5, 0), true);
        AvatarOwlEye eye = owl.GetComponentInChildren<AvatarOwlEye>();
        AvatarOwlBody torso = owl.GetComponentInChildren<AvatarOwlBody>();
        Assert.True(Ever(4, () => eye.lidUpper.transform.localEulerAngles.x > 10));
        Assert.True(eye.iris.transform.localPosition.x > 0.01f);
        // The yaw reads back in 0..360, so 350 stands for a turn of 10 degrees the negative way,
        // checked to one decimal place.
        Assert.Equal(350f, owl.GetComponentInChildren<AvatarOwlNeck>().transform.localEulerAngles.y, 1);
        Assert.NotEqual(1f, torso.transform.localScale.x);
        Assert.NotEqual(0f, torso.transform.GetChild(0).localEulerAngles.z);
        actions.Run("send AvatarOwl(Clone) OnAgeChanged");
        Assert.Equal(new Vector3(0, 1, -10), GameObject.Find("Main Camera").transform.position);
    }

    [Fact]
    public void DogPantsFrogPuffsEarsWobbleTailsSwingAndPartsFloatHoverAndSpin()
    {
        AvatarInterface dog = Spawn("DOG"), frog = Spawn("FROG"), dummy = Spawn("_DUMMY");
        Transform tongue = ((GameObject)Field(dog, "tongue").GetValue(dog)).transform;
        Transform bubble = (Transform)Field(frog, "frogBubble").GetValue(frog);
        AvatarEar ear = dog.GetComponentInChildren<AvatarEar>();
        Field(ear, "counter").SetValue(ear, 100f);
        bool panted = false, wobbled = false;
        // The |= flags latch once each motion is seen, and the non-short-circuit & evaluates every
        // check on each call, so tongue and ear may peak at different moments and still pass.
        Assert.True(Ever(3, () => (panted |= tongue.localPosition.z > 0) & (wobbled |= ear.transform.localEulerAngles.y > 1) & bubble.localScale.y != 0.4f));

        Transform tail = dog.GetComponentInChildren<AvatarTail>().transform;
        Assert.NotEqual(0f, tail.localEulerAngles.x);
        // Each tail segment is expected to carry the same local rotation as the root.
        AssertClose(tail.localEulerAngles, tail.GetChild(0).localEulerAngles);
        AssertClose(tail.localEulerAngles, tail.GetChild(0).GetChild(0).localEulerAngles);
        Assert.NotEqual(Vector3.zero, ((Transform)Field(frog, "frogModel").GetValue(frog)).localPosition);
        Transform spinner = dummy.transform.GetChild(0);
        Assert.NotEqual(Vector3.zero, spinner.localPosition);
        Assert.NotEqual(0f, spinner.localEulerAngles.y);
    }
}
