/*
 * Keeps the two eyes symmetric. Setting EyeDistance moves the right eye along X by half the
 * change, clamped between 0.18 and 0.2425. The left eye is then placed at the mirrored X, taking
 * the right eye's Y and Z.
 */
using UnityEngine;

public class AvatarOwlEyes : MonoBehaviour
{
    [SerializeField] private AvatarOwlEye leftEye, rightEye;

    public float EyeDistance
    {
        get
        {
            return eyeDistance;
        }

        set
        {
            float distance = (value - eyeDistance) / 2f;
            var rightEyeLocalPos = rightEye.transform.localPosition;
            rightEye.transform.localPosition = new Vector3(Mathf.Min(0.2425f, Mathf.Max(0.18f, rightEyeLocalPos.x + distance)), rightEyeLocalPos.y, rightEyeLocalPos.z);
            leftEye.transform.localPosition = new Vector3(-rightEye.transform.localPosition.x, rightEyeLocalPos.y, rightEyeLocalPos.z);
            // The requested value is stored without clamping. For example, going from 0.36 to 0.46
            // moves the right eye out by 0.05.
            eyeDistance = value;
        }
    }

    private float eyeDistance = 0.36f;
}
