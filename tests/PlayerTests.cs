/*
 * Exercises networked players: a client or host is started through the GUI, players are made with
 * a name, avatar type and colour, and frames or seconds run before the avatar, name tag, rigidbody
 * and colliders are checked. The rigidbody sits on the player's parent, which is also what a test
 * moves or destroys to move or remove the player.
 */
using System.Linq;
using MLAPI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayerTests : SceneTest
{
    private NetworkPlayer JoinAsClient(string name, string avatarType)
    {
        actions.Run("gui Client");
        Frames(1);
        NetworkPlayer player = actions.Player(name, avatarType, Color.red);
        // Five frames pass so the avatar and tag can be inspected as soon as this returns.
        Frames(5);
        return player;
    }

    private static Rigidbody Body(NetworkPlayer player)
    {
        return player.transform.parent.GetComponent<Rigidbody>();
    }

    [Fact]
    public void BuildsTheNamedTintedAvatarAndItsTagFollowingIt()
    {
        NetworkPlayer player = JoinAsClient("alice", "DOG");
        GameObject tag = GameObject.Find("NameContainer alice");
        Assert.Equal("alice", player.name);
        Assert.Equal("alice", tag.GetComponentInChildren<Text>().text);
        AvatarDogController dog = Assert.Single(player.GetComponentsInChildren<AvatarDogController>());
        Assert.Equal(Color.red, dog.GetComponentInChildren<Renderer>().material.color);
        // The avatar's own box collider is switched off, while the player's box collider sits half
        // a unit up.
        Assert.False(dog.GetComponent<BoxCollider>().enabled);
        Assert.Equal(new Vector3(0, 0.5f, 0), player.boxCollider.center);
        // The tag sits below its player in local coordinates and moves right once the player's
        // parent is put at x = 3.
        Assert.True(tag.transform.localPosition.y < 0);
        player.transform.parent.position = new Vector3(3, 0, 0);
        Frames(1);
        Assert.True(tag.transform.localPosition.x > 0);

        // An unknown avatar type replaces the dog with the custom avatar, leaving ColliderHolder
        // as the only box collider.
        actions.Player("alice", "NOPE", Color.red);
        Frames(5);
        Assert.Empty(player.GetComponentsInChildren<AvatarDogController>());
        Assert.Single(player.GetComponentsInChildren<AvatarCustomController>());
        Assert.Single(player.GetComponentsInChildren<BoxCollider>(), box => box.name == "ColliderHolder");

        Object.Destroy(player.transform.parent.gameObject);
        Frames(1);
        // Destroying the player also removes its tag and trigger, which are looked up by name
        // across the scene.
        Assert.Null(GameObject.Find("NameContainer alice"));
        Assert.Null(GameObject.Find("Trigger alice"));
    }

    [Fact]
    public void OnlyTheOwnerSimulatesPhysics()
    {
        NetworkPlayer own = JoinAsClient("me", "DOG");
        NetworkPlayer other = actions.Player("you", "CAT", Color.white);
        Frames(1);
        Assert.True(Body(own).useGravity && !Body(own).isKinematic);
        Assert.True(!Body(other).useGravity && Body(other).isKinematic);

        NetworkObject otherObject = other.GetComponent<NetworkObject>();
        // Making the other player the local client's player object hands it physics; moving
        // ownership on to client 7 makes it kinematic again and clears the velocity given
        // meanwhile.
        otherObject.SpawnAsPlayerObject(NetworkManager.Singleton.LocalClientId);
        Frames(1);
        Body(other).velocity = Vector3.one;
        otherObject.SpawnAsPlayerObject(7);
        Frames(1);
        Assert.True(Body(other).isKinematic);
        Assert.Equal(Vector3.zero, Body(other).velocity);
    }

    [Fact]
    public void OnTheServerItsOwnPlayerIsPinnedAndOthersMovesAreHandedOn()
    {
        actions.Run("gui Host");
        Frames(1);
        NetworkPlayer host = actions.Player("host", "OWL", Color.white);
        NetworkPlayer guest = actions.Player("guest", "OWL", Color.white);
        Transform moved = null, turned = null;
        guest.onMovedDelegate = transform => moved = transform;
        guest.onRotatedDelegate = transform => turned = transform;
        Frames(1);
        Assert.Null(moved);
        host.transform.localPosition = Vector3.one;
        guest.transform.localPosition = Vector3.one;
        guest.transform.localEulerAngles = new Vector3(0, 30, 0);
        Frames(1);
        // After one frame the host's own player is back at zero, while both of the guest's
        // delegates receive its transform.
        Assert.Equal(Vector3.zero, host.transform.localPosition);
        Assert.Same(guest.transform, moved);
        Assert.Same(guest.transform, turned);
    }

    [Fact]
    public void ArrowsPushAndTurnTheOwnPlayerAndUpJumpsOnlyFromTheFloor()
    {
        NetworkPlayer me = JoinAsClient("me", "DOG");
        Rigidbody body = Body(me);
        actions.Run("key RightArrow");
        Seconds(1);
        Assert.Equal(20f, body.velocity.x, 2);
        // Holding right for a second gives velocity 20 along x and a yaw of -50 degrees, which
        // eulerAngles reads back as 310; releasing brings the yaw back to 0.
        Assert.Equal(310f, me.transform.localEulerAngles.y, 2);
        actions.Run("release RightArrow");
        Seconds(1);
        Assert.Equal(0f, me.transform.localEulerAngles.y);

        actions.Run("key UpArrow");
        Frames(2);
        Assert.Equal(8f, body.velocity.y, 3);
        actions.Run("release UpArrow");
        Object.Destroy(GameObject.Find("Floor"));
        Frames(1);
        actions.Run("key UpArrow");
        Frames(2);
        Assert.Equal(8f, body.velocity.y, 3);
    }

    [Fact]
    public void AnAvatarWithoutABoxColliderRaisesNoErrors()
    {
        Object.Destroy(Find<StreamOverlayCompanionController>("StreamOverlayCompanionController").GetAvatarPrefab("DOG").GetComponent<BoxCollider>());
        Frames(1);
        Assert.DoesNotContain("Exception", Logged(() => JoinAsClient("me", "DOG")));
    }

    [Fact]
    public void ABoxAlongsideBlocksThatSideAndLeftTurnsTheOtherWay()
    {
        NetworkPlayer me = JoinAsClient("me", "DOG");
        actions.Player("you", "CAT", Color.white);
        me.transform.parent.position = new Vector3(1, 0, 0);
        actions.Run("key D");
        Frames(10);
        // With the other player's box beside it, D gives no sideways speed after 10 frames.
        Assert.Equal(0f, Body(me).velocity.x);
        actions.Run("release D");
        actions.Run("key A");
        Seconds(1);
        Assert.Equal(-20f, Body(me).velocity.x, 2);
        // A gives the mirror of the right-arrow case: -20 along x and a yaw of 50 instead of 310.
        Assert.Equal(50f, me.transform.localEulerAngles.y, 2);
    }

    [Fact]
    public void TagTakesItsRectAndGoesBackToItsTriggerOnceNothingOverlapsIt()
    {
        JoinAsClient("alice", "DOG");
        GameObject tag = GameObject.Find("NameContainer alice");
        Transform trigger = GameObject.Find("Trigger alice").transform;
        // The tag's 2D box is 160 by 40, and the trigger's offset of 20 is half that height.
        Assert.Equal((160f, 40f), (tag.GetComponent<BoxCollider2D>().size.x, tag.GetComponent<BoxCollider2D>().size.y));
        Assert.Equal(20f, trigger.GetComponent<BoxCollider2D>().offset.y);
        tag.GetComponent<NameContainer>().SetProfileImage(new Texture2D(8, 8));
        Assert.NotNull(tag.transform.GetChild(1).GetComponent<Image>().sprite);

        Vector3 home = trigger.localPosition;
        tag.transform.localPosition = home + new Vector3(500, 0, 0);
        Frames(1);
        // Moved 500 units away with nothing overlapping, the tag returns to its trigger's local
        // position within one frame.
        Assert.Equal(home, tag.transform.localPosition);

        tag.GetComponent<NameContainer>().EnableColliders(false);
        tag.transform.localPosition = home + new Vector3(500, 0, 0);
        Frames(2);
        // With colliders disabled, the trigger object is deactivated and the tag stays where it
        // was moved.
        Assert.False(trigger.gameObject.activeSelf || tag.GetComponent<BoxCollider2D>().enabled);
        Assert.NotEqual(home, tag.transform.localPosition);
    }

    [Fact]
    public void ContextMenuItemsScaleADummyByTheColliderSizeSent()
    {
        NetworkPlayer dummy = JoinAsClient("d", "_DUMMY");
        Assert.Equal(Vector3.zero, dummy.avatar.localScale);
        dummy.boxCollider.size = new Vector3(1, 3, 1);
        actions.Run("send d DataToNetworkVariables");
        // The collider size is multiplied by 3 on each axis, so (1, 3, 1) gives (3, 9, 3); before
        // any data is sent the scale is zero.
        Assert.Equal(new Vector3(3, 9, 3), dummy.avatar.localScale);
        dummy.avatar.localScale = Vector3.one;
        actions.Run("send d TransformNetworkVariablesToData");
        // Applying the network variables back onto the transform restores (3, 9, 3) after the
        // scale was reset to one.
        Assert.Equal(new Vector3(3, 9, 3), dummy.avatar.localScale);
    }
}
