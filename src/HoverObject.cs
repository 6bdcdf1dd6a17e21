/*
 * Bobs the object back and forth along hoverDirection around its starting local position,
 * following a sine of elapsed time.
 */
using UnityEngine;

public class HoverObject : MonoBehaviour
{
    [SerializeField]
    private Vector3 hoverDirection;
    [SerializeField]
    private float hoverSpeed;

    private Vector3 startPos;

    private void Start()
    {
        startPos = transform.localPosition;
    }

    private float counter = 0f;

    private void Update()
    {
        counter += Time.deltaTime;
        // The swing reaches the full length of hoverDirection on each side of startPos.
        transform.localPosition = startPos + hoverDirection * Mathf.Sin(counter * hoverSpeed);
    }
}
