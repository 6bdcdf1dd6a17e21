/*
 * Keeps a name label with a solid box collider and a separate trigger collider that marks its home
 * position. On Awake the trigger is moved out to become a sibling, so moving the container leaves
 * the trigger where it was. SetPosition places both. ColliderLeft, driven by the trigger's overlap
 * count, snaps the container back to the trigger's spot.
 */
using UnityEngine;
using UnityEngine.UI;

public class NameContainer : MonoBehaviour
{
    [SerializeField] private BoxCollider2D boxCollider;
    [SerializeField] private BoxCollider2D triggerCollider;
    [SerializeField] private Image profileImage;


    public void Awake()
    {
        // The trigger is no longer a child, so OnDestroy has to destroy it separately.
        triggerCollider.transform.SetParent(transform.parent);
    }

    public void SetName(string viewerName)
    {
        name = "NameContainer " + viewerName;
        triggerCollider.name = "Trigger " + viewerName;
    }

    public void SetProfileImage(Texture2D texture)
    {
        // Uses the whole texture with a bottom-left pivot at 100 pixels per unit, so a 64×64
        // texture gives a sprite 0.64 units wide.
        profileImage.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0), 100.0f);
    }

    public void SetPosition(Vector3 position)
    {
        triggerCollider.transform.localPosition = position;
        transform.localPosition = position;
    }

    public void SetColliderSize(Rect rect)
    {
        boxCollider.size = new Vector2(rect.width, rect.height);
        // Offsetting by half the height puts the box's bottom edge on the pivot, so a 40-high rect
        // spans 0 to 40 upward.
        boxCollider.offset = new Vector2(0.0f, rect.height / 2);
        triggerCollider.size = boxCollider.size;
        triggerCollider.offset = boxCollider.offset;
    }

    public void ColliderLeft()
    {
        // Does nothing while the trigger is destroyed or switched off by EnableColliders(false).
        if (triggerCollider == null || !triggerCollider.gameObject.activeSelf)
        {
            return;
        }
        transform.localPosition = triggerCollider.transform.localPosition;
    }

    public void EnableColliders(bool enable)
    {
        triggerCollider.gameObject.SetActive(enable);
        boxCollider.enabled = enable;
    }

    public void OnDestroy()
    {
        if (triggerCollider != null)
        {
            Destroy(triggerCollider.gameObject);
        }
    }
}
