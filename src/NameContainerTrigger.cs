/*
 * Counts overlapping colliders and tells its NameContainer to move back once an exit brings the
 * count to zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class NameContainerTrigger : MonoBehaviour
{
    [SerializeField] private NameContainer nameContainer;

    private int colliders = 0;

    private void OnTriggerEnter2D(Collider2D other)
    {
        colliders++;
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        colliders--;
        if (colliders == 0)
        {
            nameContainer.ColliderLeft();
        }
    }
}
