/*
 * Makes an owl's torso breathe and its shoulders flap gently. The breath widens X and Z by a sine
 * of amplitude 0.045 clipped to ±0.04. The shoulders roll in opposite directions by a sine of
 * amplitude 6 clipped to ±5 degrees. The Scale property replaces the rest scale that breathing
 * oscillates around, and the owl controller adds to it.
 */
using UnityEngine;

public class AvatarOwlBody : MonoBehaviour
{
    [SerializeField] private GameObject shoulderLeft;
    [SerializeField] private GameObject shoulderRight;

    private Vector3 startScale;
    private Vector3 startRotationShoulderLeft;
    private Vector3 startRotationShoulderRight;

    private float scaleCounter = 0;
    private float breathSpeed = 1.2f;
    private float shoulderRotationCounter = 0;
    private float shoulderRotationSpeed = 0.6f;

    public Vector3 Scale
    {
        get
        {
            return startScale;
        }

        set
        {
            startScale = value;
        }
    }

    private void Awake()
    {
        startScale = transform.localScale;
        startRotationShoulderLeft = shoulderLeft.transform.localRotation.eulerAngles;
        startRotationShoulderRight = shoulderRight.transform.localRotation.eulerAngles;
    }

    private void Update()
    {
        scaleCounter += Time.deltaTime * breathSpeed;
        // Clipping just below the sine's peak holds the width steady for a short stretch around
        // each crest and trough.
        float scaleOffset = Mathf.Max(-0.04f, Mathf.Min(0.04f, Mathf.Sin(scaleCounter) * 0.045f));

        shoulderRotationCounter += Time.deltaTime * shoulderRotationSpeed;
        float wingRotation = Mathf.Max(-5f, Mathf.Min(5f, Mathf.Sin(shoulderRotationCounter) * 6f));

        transform.localScale = startScale + new Vector3(scaleOffset, 0, scaleOffset);
        shoulderLeft.transform.localRotation = Quaternion.Euler(startRotationShoulderLeft + new Vector3(0, 0, wingRotation));
        // The negated angle mirrors the left shoulder, so the two wings move symmetrically.
        shoulderRight.transform.localRotation = Quaternion.Euler(startRotationShoulderRight + new Vector3(0, 0, -wingRotation));
    }
}
