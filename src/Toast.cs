/*
 * One on-screen notification that grows open, lives for a set time and then asks Toaster to shrink
 * and destroy it. Awake caches the image and text children and collapses both to 10 units. Update
 * grows them back to the image's original preferred height and counts down the lifetime, and a
 * click ends the toast early. The SetToast variants load or keep a sprite and store text keys,
 * then Localize rebuilds the shown text.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Toast : MonoBehaviour, IPointerDownHandler
{
    /// <summary>
    /// Grow and shrink speed in layout units per second, shared with Toaster so both directions
    /// move at the same rate.
    /// </summary>
    public static byte ANIMATION_SPEED = 96;
    /// <summary>
    /// Seconds a toast stays before removal starts.
    /// </summary>
    private static byte LIFE_TIME = 15;

    private Image image;
    private Text text;
    private string textKey;
    private string textKeySecondary;
    private string freeText;

    private Sprite sprite;
    private string spritePath;

    public bool grown = false;
    private float preferredHeightTarget;
    private float lifeTime;

    void Awake()
    {
        // The prefab must keep the image as child 0 and the text as child 0 of child 1. Grow and
        // Toaster look them up the same way.
        image = transform.GetChild(0).GetComponent<Image>();
        text = transform.GetChild(1).GetChild(0).GetComponent<Text>();
        // The prefab's own sprite is kept as the fallback for when SetToast gets a null sprite.
        sprite = image.sprite;
        LayoutElement imageLayoutElement = image.GetComponent<LayoutElement>();
        // The designed height becomes the growth target before both heights collapse to 10, the
        // same floor at which Toaster destroys a shrinking toast.
        preferredHeightTarget = imageLayoutElement.preferredHeight;
        imageLayoutElement.preferredHeight = 10.0f;
        text.GetComponent<LayoutElement>().preferredHeight = 10.0f;
        lifeTime = LIFE_TIME;
    }

    void Update()
    {
        // Toaster sets grown when removal starts, so Grow stops and does not fight the shrinking.
        if (!grown) Grow();
        if (lifeTime > 0.0f)
        {
            lifeTime -= Time.deltaTime;
            // lifeTime is then at or below zero and is not counted again, so this removal request
            // is made once.
            if (lifeTime <= 0.0f)
            {
                Toaster.RemoveToast(this);
            }
        }
    }

    public void SetToast(Sprite sprite, string textKey)
    {
        if (sprite != null) this.sprite = sprite;
        image.sprite = this.sprite;
        SetToast(textKey);
    }

    public void SetToast(string spritePath, string textKey)
    {
        this.spritePath = spritePath;
        LoadSprite();
        SetToast(textKey);
    }

    public void SetToastWithSecondaryKey(string spritePath, string textKey, string textKeySecondary)
    {
        this.spritePath = spritePath;
        LoadSprite();
        SetToastWithSecondaryKey(textKey, textKeySecondary);
    }

    public void SetToastWithFreeText(string spritePath, string textKey, string freeText)
    {
        this.spritePath = spritePath;
        LoadSprite();
        SetToastWithFreeText(textKey, freeText);
    }

    public void SetToast(string textKey)
    {
        this.textKey = textKey;
        Localize();
    }

    public void SetToastWithSecondaryKey(string textKey, string textKeySecondary)
    {
        this.textKey = textKey;
        this.textKeySecondary = textKeySecondary;
        Localize();
    }

    public void SetToastWithFreeText(string textKey, string freeText)
    {
        this.textKey = textKey;
        this.freeText = freeText;
        Localize();
    }

    public void LoadSprite()
    {
        // Without a path the current sprite stays in place.
        if (spritePath == null)
        {
            Debug.Log("Toast loadSprite: Sprite path is null!");
            return;
        }
        Debug.Log("Toast load Sprite: " + spritePath);
        sprite = Resources.Load<Sprite>(spritePath);
        image.sprite = sprite;
    }

    public void UnloadSprite()
    {
        image.sprite = null;
        if (sprite != null)
        {
            if (spritePath != null)
            {
                Debug.Log("Toast unloadSprite: " + spritePath);
            }
            Resources.UnloadAsset(sprite);
            sprite = null;
        }
    }

    private void Grow()
    {
        LayoutElement imageLayoutElement = transform.GetChild(0).GetComponent<LayoutElement>();
        LayoutElement textLayoutElement = transform.GetChild(1).GetChild(0).GetComponent<LayoutElement>();
        // At 96 units per second, growing from 10 to a 58-unit target takes 0.5 seconds. The last
        // step is clamped to the target.
        imageLayoutElement.preferredHeight += ANIMATION_SPEED * Time.deltaTime;
        if (imageLayoutElement.preferredHeight > preferredHeightTarget)
        {
            imageLayoutElement.preferredHeight = preferredHeightTarget;
            grown = true;
        }
        textLayoutElement.preferredHeight = imageLayoutElement.preferredHeight;
    }

    public void Localize()
    {
        if (textKey != null)
        {
            // When textKey is set the text is rebuilt from it, so calling Localize again does not
            // repeat the extra line.
            text.text = textKey;
            if (text.text == "") text.text = textKey;
        }

        // A secondary key takes precedence; freeText is appended only when no secondary key is
        // set.
        if (textKeySecondary != null)
        {
            string secondText = textKeySecondary;
            if (secondText == "") secondText = textKeySecondary;
            text.text += "\n" + secondText;
        }
        else if (freeText != null)
        {
            text.text += "\n" + freeText;
        }
        Debug.Log("Toast: " + text.text);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Zeroing lifeTime keeps Update from making its own removal request later.
        lifeTime = 0.0f;
        Toaster.RemoveToast(this);
    }

    void OnDestroy()
    {
        // Releases whatever sprite the toast holds when the object is destroyed.
        UnloadSprite();
    }
}
