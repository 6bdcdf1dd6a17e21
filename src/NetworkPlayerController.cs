/*
 * Presents a NetworkPlayer on this machine. Awake finds the StreamOverlayCompanionController scene
 * object, registers SetName, SetAvatar and SetColor as the player's delegates, and creates a name
 * label under the companion's name canvas. SetAvatar replaces the avatar instance. A coroutine
 * then hands the new avatar's transform and box collider to NetworkPlayer and asks it to reapply
 * the synced geometry. The label follows the avatar's menu position whenever the transform moves.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MLAPI;
using MLAPI.NetworkVariable;

public class NetworkPlayerController : MonoBehaviour
{
    AvatarInterface avatar = null;
    Color color = Color.white;
    
    private StreamOverlayCompanionController companionController;
    private NetworkPlayer networkPlayer;
    private RectTransform nameContainer;
    private BoxCollider customBoxCollider;

    private void Awake()
    {
        // Needs a scene object with exactly this name carrying that component; otherwise
        // GetComponent is called on null.
        companionController = GameObject.Find("StreamOverlayCompanionController").GetComponent<StreamOverlayCompanionController>();
        networkPlayer = GetComponent<NetworkPlayer>();
        networkPlayer.setNameDelegate = SetName;
        networkPlayer.setAvatarDelegate = SetAvatar;
        networkPlayer.setColorDelegate = SetColor;

        nameContainer = Instantiate(companionController.GetNameContainerPrefab(), companionController.GetNameCanvas()).GetComponent<RectTransform>();
    }

    public void Update()
    {
        // Unity sets hasChanged when the transform moves. Clearing it here makes the label
        // reposition only after real movement.
        if (transform.hasChanged)
        {
            UpdateNamePosition();
            
            transform.hasChanged = false;
        }
    }

    private void SetNameContainerText(string name)
    {
        nameContainer.GetComponentInChildren<Text>().text = name;

        StartCoroutine(SetNameContainerTextCoroutine());
    }

    IEnumerator SetNameContainerTextCoroutine()
    {
        // wait for two frames
        yield return 0;
        yield return 0;

        // The rect is read after the waits, once layout for the new text has had frames to run.
        Rect rect = nameContainer.rect;
        nameContainer.GetComponent<NameContainer>().SetColliderSize(rect);
    }

    public void SetName(string displayName)
    {
        Debug.Log("NetworkPlayerController: SetName: " + displayName + " for " + name);
        // Renames the GameObject, so later log lines show the display name.
        name = displayName;
        nameContainer.GetComponent<NameContainer>().SetName(displayName);
        SetNameContainerText(displayName);
    }

    public void SetAvatar(string avatarType)
    {
        GameObject avatarPrefab;
        if ("_DUMMY".Equals(avatarType))
        {
            avatarPrefab = companionController.GetAvatarDummyPrefab();
        }
        else
        {
            avatarPrefab = companionController.GetAvatarPrefab(avatarType);
        }

        // With no prefab found, nothing is instantiated. Instead "_DUMMY" is written into the
        // synced avatar type, so the swap depends on that change coming back through
        // AvatarTypeChanged.
        if (avatarPrefab == null)
        {
            Debug.Log("No avatar prefab found for type '" + avatarType + "' for " + name + ". Set it to to _DUMMY.");
            networkPlayer.SetAvatar("_DUMMY");
            return;
        }
        Debug.Log("NetworkPlayerController: SetAvatar: " + avatarType + " for " + name);

        if (avatar != null)
        {
            Destroy(avatar.gameObject);
        }

        avatar = Instantiate(avatarPrefab, transform).GetComponent<AvatarInterface>();

        // White counts as "no colour set", so only a non-white stored colour is pushed to the new
        // avatar.
        if (!Color.white.Equals(color))
        {
            avatar.SetColor(color);
        }

        Debug.Log("StartCoroutine WaitForAvatarCoroutine for " + name);
        StartCoroutine(WaitForAvatarCoroutine());
    }

    IEnumerator WaitForAvatarCoroutine()
    {
        yield return 0; // wait for avatar to get instanciated by Instantiate

        // Polls each frame until an avatar reference exists before wiring it into NetworkPlayer.
        while (avatar == null)
        {
            yield return 0;
        }

        networkPlayer.avatar = avatar.transform;
        networkPlayer.boxCollider = avatar.GetComponent<BoxCollider>();

        if (networkPlayer.boxCollider == null)
        {
            networkPlayer.boxCollider = avatar.GetComponentInChildren<BoxCollider>();
        }

        if (networkPlayer.boxCollider == null)
        {
            Debug.Log("NetworkPlayerController SetAvatar: Couldn't find BoxCollider for " + name);
        }
        else
        {
            // A single ColliderHolder child is created once and reused across avatar swaps. The
            // avatar's own collider is copied into it and then disabled, so NetworkPlayer and the
            // input checks work with the holder's collider.
            if (customBoxCollider == null)
            {
                GameObject colliderHolder = new GameObject("ColliderHolder");
                colliderHolder.transform.SetParent(networkPlayer.transform);
                colliderHolder.transform.localPosition = Vector3.zero;
                colliderHolder.transform.localEulerAngles = Vector3.zero;
                customBoxCollider = colliderHolder.AddComponent<BoxCollider>();
            }

            customBoxCollider.center = networkPlayer.boxCollider.center;
            customBoxCollider.size = networkPlayer.boxCollider.size;
            networkPlayer.boxCollider.enabled = false;
            networkPlayer.boxCollider = customBoxCollider;
        }

        // Reapplies the synced geometry to the new avatar and the holder collider.
        networkPlayer.TransformNetworkVariablesToData();
    }
    
    public void SetColor(Color color)
    {
        Debug.Log("NetworkPlayerController: SetColor: " + color.ToString() + " for " + name);
        this.color = color;

        if (avatar != null)
        {
            avatar.SetColor(color);
        }
        else
        {
            Debug.Log("NetworkPlayerController: SetColor: There is no avatar to set the color");
        }
    }
    
    private void UpdateNamePosition()
    {
        if (nameContainer != null && avatar != null)
        {
            // Integer halves of the screen size make the label position relative to the screen
            // centre. Example: on 1920x1080, screen point (960,540) becomes (0,0).
            Vector3 offset = new Vector3(Screen.width / 2, Screen.height / 2, 0);
            nameContainer.GetComponent<NameContainer>().SetPosition(Camera.main.WorldToScreenPoint(avatar.GetMenuPosition()) - offset);
        }
    }

    public void OnDestroy()
    {
        Debug.Log("OnDestroy " + name);

        // The label lives under the canvas, not under this object, so it must be destroyed
        // explicitly.
        if (nameContainer != null) Destroy(nameContainer.gameObject);
    }
}
