/*
 * Spins the object each frame by spinningVelocity degrees per second, around its local axes.
 */
using UnityEngine;

public class RotateObject : MonoBehaviour
{
    [SerializeField]
    private Vector3 spinningVelocity;

    private void Update()
    {
        transform.rotation *= Quaternion.Euler(Time.deltaTime * spinningVelocity);
    }
}
