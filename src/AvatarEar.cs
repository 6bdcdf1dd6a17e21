/*
 * Waits a random time, flicks the ear once, then resets. Awake stores the rest rotation before
 * calling ResetEar so that the reset can restore it. During a wobble the ear turns by sin(phase)
 * times wobbleStrength degrees along wobbleDir. Once the sine goes negative (phase past pi, about
 * 0.18 s at speed 17), the ear snaps back and a new wait is drawn.
 */
using UnityEngine;

public class AvatarEar : MonoBehaviour
{
    [SerializeField] private Vector3 wobbleDir = new Vector3(0, 1, 0);
    [SerializeField] private float wobbleStrength = 50f;
    [SerializeField] private float wobbleSpeed = 17f;

    [SerializeField] private float countToBase = 20f, countToVariance = 30f;

    [SerializeField] private float counter = 0f;

    private float countTo = 20f;

    private float wobble = 0f;
    private float rot = 0f;
    private Vector3 startRot;

    private void Awake()
    {
        startRot = transform.localEulerAngles;
        ResetEar();
    }

    protected virtual void Update()
    {
        if (counter >= countTo)
        {
            wobble += Time.deltaTime * wobbleSpeed;
            rot = Mathf.Sin(wobble);
            if (rot >= 0)
            {
                transform.localEulerAngles = startRot + wobbleDir * rot * wobbleStrength;
            }
            else
            {
                ResetEar();
            }
        }
        else
        {
            counter += Time.deltaTime;
        }
    }

    private void ResetEar()
    {
        transform.localEulerAngles = startRot;
        counter = 0;
        wobble = 0;
        // The float Random.Range includes both ends, so with the defaults the wait lies between 20
        // and 50 seconds.
        countTo = countToBase + UnityEngine.Random.Range(0f, countToVariance);
    }

    public Vector3 GetWobbleDir()
    {
        return wobbleDir;
    }

    public void SetWobbleDir(Vector3 wobbleDir)
    {
        this.wobbleDir = wobbleDir;
    }
}
