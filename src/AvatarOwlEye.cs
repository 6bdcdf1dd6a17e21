/*
 * Points an owl eye's iris toward the avatar's pupil look-at point and blinks on a timer. The iris
 * moves in local X and Z by the offset between that point and the eye's position divided by 80,
 * clamped to 0.1 from rest. A blink rotates both lids 50 degrees about X and back at 220 degrees
 * per second.
 */
using UnityEngine;

public class AvatarOwlEye : MonoBehaviour
{
    [SerializeField] private AvatarInterface avatar;
    public GameObject iris, lidUpper, lidLower;

    private float blinkCounter = 0;
    private float blinkCounterMax = 50;
    private float blinkSpeed = 220;
    private float blinkDirection = -1;
    private float nextBlink = 3;

    private Vector3 irisStartPos, lidUpperStartRot, lidLowerStartRot;

    private void Awake()
    {
        irisStartPos = iris.transform.localPosition;
        lidUpperStartRot = lidUpper.transform.localRotation.eulerAngles;
        lidLowerStartRot = lidLower.transform.localRotation.eulerAngles;
    }

    private void Update()
    {
        Vector2 poiBase = avatar.GetNearestPOIForPupils();

        float x = (poiBase.x - transform.position.x) / 80f;
        float y = -(poiBase.y - transform.position.y) / 80f;
        // The vertical offset maps to local Z and is negated. A point 4 units to the right gives x
        // = 0.05, which is within the clamp. At 16 units, x = 0.2 is clamped to 0.1.
        iris.transform.localPosition = irisStartPos + Vector3.ClampMagnitude(new Vector3(x, 0, y), 0.1f);

        bool animateLids = false;

        // Direction 1 closes the lids until the counter reaches 50, then flips to −1 and reopens
        // them to 0, each half taking about 0.23 s. While idle, the lids are not written at all.
        if (blinkDirection > 0 && blinkCounter < blinkCounterMax)
        {
            blinkCounter += Time.deltaTime * blinkSpeed;
            if (blinkCounter >= blinkCounterMax)
            {
                blinkCounter = blinkCounterMax;
                blinkDirection = -1;
            }

            animateLids = true;
        }
        else if (blinkDirection < 0 && blinkCounter > 0)
        {
            blinkCounter -= Time.deltaTime * blinkSpeed;
            if (blinkCounter < 0)
            {
                blinkCounter = 0;
            }

            animateLids = true;
        }

        if (animateLids)
        {
            lidUpper.transform.localRotation = Quaternion.Euler(lidUpperStartRot + new Vector3(blinkCounter, 0, 0));
            lidLower.transform.localRotation = Quaternion.Euler(lidLowerStartRot + new Vector3(blinkCounter, 0, 0));
        }

        nextBlink -= Time.deltaTime;
        if (nextBlink <= 0)
        {
            blinkDirection = 1f;
            // The first blink comes after 3 s. Later blinks are every 5 s counted from each
            // trigger, including the time spent blinking.
            nextBlink = 5f;
        }
    }
}
