/*
 * Turns a head or neck toward the avatar's nearest point of interest every frame. Yaw comes from
 * the horizontal offset and pitch from the vertical one, each scaled and signed by serialized
 * factors. The combined angles are clamped to a magnitude of 30 degrees and added to a base
 * rotation. Subclasses may set rotZ before calling base.Update to add a roll.
 */
using UnityEngine;

public class AvatarNeck : MonoBehaviour
{
    [SerializeField] private AvatarInterface avatar;

    [SerializeField] private float signRotX = 1, signRotY = -1;
    [SerializeField] private bool flipXZ = false;

    protected float rotY = 0, rotX = 0, rotZ = 0;
    private bool hasTail = false;

    private Vector3 startRot;

    private void Awake()
    {
        startRot = transform.localEulerAngles;
    }

    private void Start()
    {
        hasTail = GetComponent<AvatarTail>() != null;
    }

    protected virtual void Update()
    {
        Vector2 poiBase = avatar.GetNearestPOI();
        // The object's position is halved before subtracting. With the object at x = 0 and poi.x =
        // 5, yaw is −1 × 5 × 2 = −10 under the default sign.
        rotY = signRotY * (poiBase.x - transform.position.x / 2f) * 2;
        rotX = signRotX * (poiBase.y - transform.position.y / 2f) / 2;

        // When an AvatarTail is on the same object, the base is its current local angles, which
        // include the tail swing, instead of the stored rest rotation.
        Vector3 startR = hasTail ? transform.localEulerAngles : startRot;
        // flipXZ swaps which local axes receive the pitch and the roll.
        transform.localRotation = Quaternion.Euler(startR + Vector3.ClampMagnitude(new Vector3(flipXZ ? rotZ : rotX, rotY, flipXZ ? rotX : rotZ), 30));
    }

    public void SetAvatar(AvatarInterface avatar)
    {
        this.avatar = avatar;
    }

    public float GetSignRotX()
    {
        return signRotX;
    }

    public void SetSignRotX(float signRotX)
    {
        this.signRotX = signRotX;
    }

    public float GetSignRotY()
    {
        return signRotY;
    }

    public void SetSignRotY(float signRotY)
    {
        this.signRotY = signRotY;
    }

    public bool GetFlipXZ()
    {
        return flipXZ;
    }

    public void SetFlipXZ(bool flipXZ)
    {
        this.flipXZ = flipXZ;
    }
}
