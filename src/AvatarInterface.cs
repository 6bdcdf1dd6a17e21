/*
 * Base for avatar controllers. It holds the materials a subclass registers, recolors them one per
 * frame, and exposes anchor transforms and look-at points for other components. Subclasses fill
 * the material list in Awake through the RegisterMaterial overloads. SetColor restarts a coroutine
 * that walks that list in order, rotating the hue slightly per material, and marks the avatar
 * ready when it finishes. SetNearestPOI stores the points that neck and eye components read every
 * frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class AvatarInterface : MonoBehaviour
{
    [SerializeField] protected Transform nameHolder, speachBubbleHolder, followerBadgeHolder, subscriberBadgeHolder, bitBadgeHolder, pooSpawn;
    public bool isAvatarReady = false;

    /// <summary>
    /// Registration order matters here, because both the hue offsets and
    /// noColorShiftAfterMaterialIndex depend on each material's position in this list.
    /// </summary>
    protected List<Material> materials = new List<Material>();
    /// <summary>
    /// Null means the hue advances after every material. Otherwise it lists 1-based positions after
    /// which the hue is left unchanged, so the next material shares the same color.
    /// </summary>
    protected List<int> noColorShiftAfterMaterialIndex = null;

    public string avatarType;
    public float defaultScale;

    private Vector2 poi, poiPupils;
    private bool poiWithPupils;

    private Coroutine setColorCoroutine;

    protected void RegisterMaterial(GameObject gameObject)
    {
        RegisterMaterial(gameObject.transform);
    }

    protected void RegisterMaterial(Transform transform)
    {
        // Renderer.material hands back this renderer's own material instance, so recoloring does
        // not alter a material shared by other objects.
        materials.Add(transform.GetComponent<Renderer>().material);
    }

    protected void RegisterMaterial(Renderer renderer)
    {
        materials.Add(renderer.material);
    }

    public void SetColor(Color color)
    {
        // Stopping the previous run keeps two coroutines from interleaving their color writes. A
        // stopped run never reaches the line that sets isAvatarReady.
        if (setColorCoroutine != null)
        {
            StopCoroutine(setColorCoroutine);
        }

        setColorCoroutine = StartCoroutine(SetColorCoroutine(color));
    }

    private IEnumerator SetColorCoroutine(Color color)
    {
        Color.RGBToHSV(color, out float hue, out float saturation, out float value);
        int matIndex = 1;
        foreach (Material material in materials)
        {
            material.color = Color.HSVToRGB(hue, saturation, value);

            if (noColorShiftAfterMaterialIndex == null || !noColorShiftAfterMaterialIndex.Contains(matIndex))
            {
                // The shift grows with position. Starting at hue 0.5 with no exceptions, the
                // materials get 0.5, 0.51, 0.53 and 0.56. Subtracting 1 keeps the hue within the
                // 0–1 range HSVToRGB expects.
                hue += 0.01f * matIndex;
                if (hue > 1)
                {
                    hue -= 1;
                }
            }

            matIndex++;

            // Yields one frame per material, so an avatar with n materials becomes ready after
            // about n frames. With an empty list it becomes ready at once.
            yield return 0;
        }

        setColorCoroutine = null;
        isAvatarReady = true;
    }

    public virtual void AdjustToScale(float scale)
    {
    }

    public virtual void ReactToDrag(bool enableDrag)
    {
    }

    public virtual bool OnFollow(string viewerName, string displayName)
    {
        return false;
    }

    public virtual bool OnSubscription(string viewerName, string displayName)
    {
        return false;
    }

    public Vector3 GetMenuPosition()
    {
        // Falls back to the avatar's own position when no name holder is assigned. The same
        // pattern is used by GetPooSpawn and GetSpeachBubbleHolder.
        return nameHolder == null ? transform.position : nameHolder.position;
    }

    public Transform GetBadgeHolder(StreamOverlayBadgeType type)
    {
        switch (type)
        {
            case StreamOverlayBadgeType.FOLLOW:
            case StreamOverlayBadgeType.STREAMER:
                // FOLLOW and STREAMER share the follower holder, both here and in SetBadgeHolder.
                return followerBadgeHolder;
            case StreamOverlayBadgeType.SUBSCRIBER:
                return subscriberBadgeHolder;
            case StreamOverlayBadgeType.BITS:
                return bitBadgeHolder;
        }

        // Any other badge type anchors to the avatar itself. The matched cases return the field
        // as-is, which may be null.
        return transform;
    }

    public void SetBadgeHolder(StreamOverlayBadgeType type, Transform holder)
    {
        switch (type)
        {
            case StreamOverlayBadgeType.FOLLOW:
            case StreamOverlayBadgeType.STREAMER:
                followerBadgeHolder = holder;
                break;
            case StreamOverlayBadgeType.SUBSCRIBER:
                subscriberBadgeHolder = holder;
                break;
            case StreamOverlayBadgeType.BITS:
                bitBadgeHolder = holder;
                break;
        }
    }

    public Vector3 GetPooSpawn()
    {
        return pooSpawn == null ? transform.position : pooSpawn.position;
    }

    public Transform GetNameHolder()
    {
        // Unlike GetMenuPosition, this returns the field without a fallback.
        return nameHolder;
    }

    public void SetNameHolder(Transform holder)
    {
        nameHolder = holder;
    }

    public Transform GetSpeachBubbleHolder()
    {
        return speachBubbleHolder == null ? transform : speachBubbleHolder;
    }

    public void SetSpeachBubbleHolder(Transform holder)
    {
        speachBubbleHolder = holder;
    }

    public Transform GetFollowerBadgeHolder()
    {
        return followerBadgeHolder;
    }

    public void SetFollowerBadgeHolder(Transform holder)
    {
        followerBadgeHolder = holder;
    }

    public Transform GetSubscriberBadgeHolder()
    {
        return subscriberBadgeHolder;
    }

    public void SetSubscriberBadgeHolder(Transform holder)
    {
        subscriberBadgeHolder = holder;
    }

    public Transform GetBitBadgeHolder()
    {
        return bitBadgeHolder;
    }

    public void SetBitBadgeHolder(Transform holder)
    {
        bitBadgeHolder = holder;
    }

    public Transform GetPooSpawnHolder()
    {
        return pooSpawn;
    }

    public void SetPooSpawnHolder(Transform holder)
    {
        pooSpawn = holder;
    }

    /// <summary>
    /// Each frame, AvatarNeck reads poi for head turning and AvatarOwlEye reads poiPupils for iris
    /// placement.
    /// </summary>
    public void SetNearestPOI(Vector2 poi, Vector2 poiPupils, bool withPupils)
    {
        this.poi = poi;
        this.poiPupils = poiPupils;
        poiWithPupils = withPupils;
    }

    public Vector2 GetNearestPOI()
    {
        return poi;
    }

    public Vector2 GetNearestPOIForPupils()
    {
        return poiPupils;
    }

    public bool IsPOIWithPupils()
    {
        return poiWithPupils;
    }

    public virtual float Jump()
    {
        return 0;
    }
}
