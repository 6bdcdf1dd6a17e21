/*
 * Bobs an object around its starting local position with an independent sine wave on each axis.
 * Each axis with a non-zero amplitude advances its own phase by speed times frame time. Its offset
 * is then sin(phase) times the amplitude, so the defaults sway ±0.1 on X and ±0.15 on Y. The
 * setters take effect on the next frame.
 */
using UnityEngine;

public class AvatarFloat : MonoBehaviour
{
    [SerializeField] private float translationMaxX = 0.1f, translationMaxY = 0.15f, translationMaxZ = 0f;
    [SerializeField] private float speedX = 1.8f, speedY = 2f, speedZ = 0f;

    private float distY = 0, distX = 0, distZ = 0;
    private float counterX = 0f, counterY = 0f, counterZ = 0f;
    private Vector3 startPos;

    private void Awake()
    {
        // The start position is captured once. Every frame then overwrites the local position, so
        // other changes to it do not persist.
        startPos = transform.localPosition;
    }

    protected virtual void Update()
    {
        // A zero amplitude skips the axis and leaves its last offset in place. Setting an
        // amplitude to 0 mid-motion therefore holds that axis wherever it was, not at rest.
        if (translationMaxX != 0)
        {
            counterX += Time.deltaTime * speedX;
            distX = Mathf.Sin(counterX) * translationMaxX;
        }

        if (translationMaxY != 0)
        {
            counterY += Time.deltaTime * speedY;
            distY = Mathf.Sin(counterY) * translationMaxY;
        }

        if (translationMaxZ != 0)
        {
            counterZ += Time.deltaTime * speedZ;
            distZ = Mathf.Sin(counterZ) * translationMaxZ;
        }

        // All three offsets are applied together from the same captured base. Phases keep growing
        // without wrapping, which Mathf.Sin handles for any value.
        transform.localPosition = startPos + new Vector3(distX, distY, distZ);
    }

    public float GetTranslationMaxX()
    {
        return translationMaxX;
    }

    public void SetTranslationMaxX(float translationMaxX)
    {
        this.translationMaxX = translationMaxX;
    }

    public float GetTranslationMaxY()
    {
        return translationMaxY;
    }

    public void SetTranslationMaxY(float translationMaxY)
    {
        this.translationMaxY = translationMaxY;
    }

    public float GetSpeedX()
    {
        return speedX;
    }

    public void SetSpeedX(float speedX)
    {
        this.speedX = speedX;
    }

    public float GetSpeedY()
    {
        return speedY;
    }

    public void SetSpeedY(float speedY)
    {
        this.speedY = speedY;
    }
}
