/*
 * Synchronises a player's avatar setup through MLAPI network variables: collider centre and size,
 * uniform scale, display name, avatar type and colour. SetVariables and the public setters write
 * the variables. Pure clients subscribe to their changes in Awake. Geometry changes are applied to
 * the local avatar and box collider by TransformNetworkVariablesToData, while name, avatar type
 * and colour go to the delegates NetworkPlayerController assigns. Every frame, ownership is polled
 * to switch the rigidbody between simulated and kinematic. On the server, a non-server-owned
 * player's local offset or rotation is reported through the movement delegates.
 */
using UnityEngine;
using MLAPI;
using MLAPI.NetworkVariable;

public class NetworkPlayer : NetworkBehaviour
{
    public delegate void SetNameDelegate(string displayName);
    public delegate void SetAvatarDelegate(string avatarType);
    public delegate void SetColorDelegate(Color color);

    public Transform avatar;
    public BoxCollider boxCollider;

    public SetNameDelegate setNameDelegate;
    public SetAvatarDelegate setAvatarDelegate;
    public SetColorDelegate setColorDelegate;

    public delegate void OnMovedDelegate(Transform transform);
    public OnMovedDelegate onMovedDelegate;

    public delegate void OnRotatedDelegate(Transform transform);
    public OnRotatedDelegate onRotatedDelegate;

    private NetworkObject networkObject;

    private bool isOwner;

    Rigidbody viewerRigidbody;

    /// <summary>
    /// Until written, clients see a zero collider, scale 1, "NoName", "OWL" and white.
    /// </summary>
    NetworkVariable<Vector3> colliderCenter = new NetworkVariable<Vector3>(Vector3.zero);
    NetworkVariable<Vector3> colliderSize = new NetworkVariable<Vector3>(Vector3.zero);
    NetworkVariable<float> scale = new NetworkVariable<float>(1);
    NetworkVariable<string> displayName = new NetworkVariable<string>("NoName");
    NetworkVariable<string> avatarType = new NetworkVariable<string>("OWL");
    NetworkVariable<Color> color = new NetworkVariable<Color>(Color.white);

    /// <summary>
    /// Copies the current collider centre and size, and the avatar's y scale as the uniform scale,
    /// into the variables. Each part is skipped when its reference is null.
    /// </summary>
    public void SetVariables()
    {
        if (boxCollider != null)
        {
            colliderCenter.Value = boxCollider.center;
            colliderSize.Value = boxCollider.size;
        }

        if (avatar != null)
        {
            Debug.Log("Server set scale for " + name + " to " + avatar.localScale.y);
            scale.Value = avatar.localScale.y;
        }
    }
        
    public void SetName(string displayName)
    {
        this.displayName.Value = displayName;
    }
    
    public void SetAvatar(string avatarType)
    {
        this.avatarType.Value = avatarType;
    }

    public void SetColor(Color color)
    {
        this.color.Value = color;
    }

    [ContextMenu("Data To Transform Network Variables")]
    public void DataToNetworkVariables()
    {
        SetVariables();
    }

    [ContextMenu("Transform Network Variables To Data")]
    public void TransformNetworkVariablesToData()
    {
        // Runs only on pure clients, so a host keeps its own geometry. A "_DUMMY" avatar is
        // rebuilt from the synced collider data, while other avatars only get the uniform scale.
        if (IsClient && !IsServer)
        {
            if (boxCollider != null && "_DUMMY".Equals(avatarType.Value))
            {
                boxCollider.center = colliderCenter.Value;
                boxCollider.size = colliderSize.Value;
            }

            if (avatar != null)
            {
                Vector3 scaleVector = Vector3.one * scale.Value;

                if ("_DUMMY".Equals(avatarType.Value))
                {
                    // Example: scale 2, collider size (1,3,1) and centre (0,1.5,0) give avatar
                    // localScale (2,6,2) and localPosition (0,3,0).
                    avatar.localScale = Vector3.Scale(scaleVector, colliderSize.Value);
                    avatar.localPosition = Vector3.Scale(colliderCenter.Value, scaleVector);
                }
                else
                {
                    avatar.localScale = scaleVector;
                }

                // The collider's transform gets the same uniform scale so collisions match the
                // scaled avatar.
                if (boxCollider != null) boxCollider.transform.localScale = scaleVector;
            }
            else
            {
                Debug.Log("avatar == null");
            }
        }
    }

    /// <summary>
    /// Change handlers are attached only on pure clients. The rigidbody lookup below overrides the
    /// one above: it uses this object's Rigidbody when not a connected client, and otherwise the
    /// parent's, which needs a parent to exist.
    /// </summary>
    public void Awake()
    {
        if (IsClient && !IsServer)
        {
            colliderCenter.OnValueChanged += ColliderCenterChanged;
            colliderSize.OnValueChanged += ColliderSizeChanged;
            scale.OnValueChanged += ScaleChanged;
            displayName.OnValueChanged += NameChanged;
            avatarType.OnValueChanged += AvatarTypeChanged;
            color.OnValueChanged += ColorChanged;

            viewerRigidbody = GetComponent<Rigidbody>();
        }

        if (!NetworkManager.Singleton.IsConnectedClient)
        {
            viewerRigidbody = GetComponent<Rigidbody>();
        }
        else
        {
            viewerRigidbody = transform.parent.GetComponent<Rigidbody>();
        }

        networkObject = GetComponent<NetworkObject>();
        SetIsOwned();
    }

    /// <summary>
    /// Each handler returns early when the value did not change. All three geometry handlers
    /// reapply the full geometry, not just their own field.
    /// </summary>
    private void ColliderCenterChanged(Vector3 prevColliderCenter, Vector3 newColliderCenter)
    {
        if (prevColliderCenter.Equals(newColliderCenter)) return;

        Debug.Log("colliderCenter went from " + prevColliderCenter.ToString() + " to " + newColliderCenter.ToString());

        TransformNetworkVariablesToData();
    }
    
    private void ColliderSizeChanged(Vector3 prevColliderSize, Vector3 newColliderSize)
    {
        if (prevColliderSize.Equals(newColliderSize)) return;

        Debug.Log("colliderSize went from " + prevColliderSize.ToString() + " to " + newColliderSize.ToString());

        TransformNetworkVariablesToData();
    }

    private void ScaleChanged(float prevScale, float newScale)
    {
        if (prevScale.Equals(newScale)) return;

        Debug.Log("scale went from " + prevScale.ToString() + " to " + newScale.ToString());

        TransformNetworkVariablesToData();
    }

    private void NameChanged(string prevName, string newName)
    {
        if (prevName.Equals(newName)) return;

        Debug.Log("displayName went from " + prevName + " to " + newName);

        // Relies on the delegates having been set, which NetworkPlayerController.Awake does.
        setNameDelegate(newName);
    }
        
    private void AvatarTypeChanged(string prevAvatarType, string newAvatarType)
    {
        if (prevAvatarType.Equals(newAvatarType)) return;

        Debug.Log("avatarType went from " + prevAvatarType + " to " + newAvatarType);

        setAvatarDelegate(newAvatarType);
    }

    private void ColorChanged(Color prevColor, Color newColor)
    {
        if (prevColor.Equals(newColor)) return;

        Debug.Log("avatarType went from " + prevColor.ToString() + " to " + newColor.ToString());

        setColorDelegate(newColor);
    }
    
    /// <summary>
    /// Change events only report later changes, so pure clients apply the values already present
    /// once here. The avatar is applied before the colour, so the colour reaches the new avatar.
    /// </summary>
    public void Start()
    {
        if (!IsClient || IsServer) return;

        TransformNetworkVariablesToData();

        setAvatarDelegate(avatarType.Value);
        setColorDelegate(color.Value);
    }

    /// <summary>
    /// Ownership is compared every frame so rigidbody settings follow ownership transfers.
    /// Everything past the IsServer check runs on the server only.
    /// </summary>
    public void Update()
    {
        if (isOwner != networkObject.IsOwner)
        {
            SetIsOwned();
        }

        if (!IsServer) return;
        
        if (networkObject.IsOwnedByServer)
        {
            transform.localPosition = Vector3.zero;
            return;
        }
        
        // A non-zero local position or rotation is passed to the delegates on every frame it
        // persists.
        if (!Vector3.zero.Equals(transform.localPosition))
        {
            if (onMovedDelegate != null) onMovedDelegate(transform);
        }
        
        if (!Vector3.zero.Equals(transform.localEulerAngles))
        {
            if (onRotatedDelegate != null) onRotatedDelegate(transform);
        }
    }

    /// <summary>
    /// isOwner is updated even without a rigidbody, which stops Update from calling this again.
    /// Non-owners become kinematic without gravity and have their velocity cleared.
    /// </summary>
    private void SetIsOwned()
    {
        isOwner = networkObject.IsOwner;

        if (!viewerRigidbody) return;

        viewerRigidbody.useGravity = isOwner;
        viewerRigidbody.isKinematic = !isOwner;

        if (!viewerRigidbody.useGravity)
        {
            viewerRigidbody.velocity = Vector3.zero;
        }
    }
}
