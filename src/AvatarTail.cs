/*
 * Swings an object around its rest rotation with a sine wave on each axis, and can optionally copy
 * the result down its whole hierarchy. Each axis with a non-zero maximum angle advances its own
 * phase and sets sin(phase) times that angle in degrees. With the defaults this gives ±20 on X and
 * ±35 on Y, with a period of about 12.6 seconds. When both share an object, AvatarNeck uses these
 * angles as its base.
 */
using UnityEngine;

public class AvatarTail : MonoBehaviour
{
    [SerializeField] private float angleMaxX = 20f, angleMaxY = 35f, angleMaxZ = 0f;
    [SerializeField] private float speedX = 0.5f, speedY = 0.5f, speedZ = 0f;
    [SerializeField] private bool swingChildren = false;

    private float rotY = 0, rotX = 0, rotZ = 0;
    private float counterX = 0f, counterY = 0f, counterZ = 0f;
    private Vector3 startRot;

    private void Awake()
    {
        startRot = transform.localEulerAngles;
    }

    protected virtual void Update()
    {
        // A zero maximum skips the axis and keeps its previous angle.
        if (angleMaxX != 0)
        {
            counterX += Time.deltaTime * speedX;
            rotX = Mathf.Sin(counterX) * angleMaxX;
        }

        if (angleMaxY != 0)
        {
            counterY += Time.deltaTime * speedY;
            rotY = Mathf.Sin(counterY) * angleMaxY;
        }

        if (angleMaxZ != 0)
        {
            counterZ += Time.deltaTime * speedZ;
            rotZ = Mathf.Sin(counterZ) * angleMaxZ;
        }

        transform.localEulerAngles = startRot + new Vector3(rotX, rotY, rotZ);

        if (swingChildren)
        {
            // Each child receives its parent's local angles rather than an added offset. Because
            // local rotations compound, a chain bends progressively further toward its tip.
            SetLocalEulerAnglesRecursive(transform);
        }
    }

    private void SetLocalEulerAnglesRecursive(Transform parent)
    {
        foreach (Transform child in parent)
        {
            // Setting the child before recursing ensures its own children copy the updated angles.
            child.localEulerAngles = parent.localEulerAngles;
            SetLocalEulerAnglesRecursive(child);
        }
    }

    public float GetAngleMaxX()
    {
        return angleMaxX;
    }

    public void SetAngleMaxX(float angleMaxX)
    {
        this.angleMaxX = angleMaxX;
    }

    public float GetAngleMaxY()
    {
        return angleMaxY;
    }

    public void SetAngleMaxY(float angleMaxY)
    {
        this.angleMaxY = angleMaxY;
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
