/*
 * Moves the local player from keyboard input, using raycasts around NetworkPlayer's box collider
 * for ground and wall checks. Each frame, left or right input adds horizontal velocity unless a
 * wall is hit, and tilts the yaw up to rotationMax toward that side. With no horizontal input, the
 * yaw eases back to zero, more slowly in the air. Up or W jumps while grounded. The collider's
 * world rotation is then reset so the tilt never turns the collision box.
 */
using MLAPI;
using UnityEngine;

public class NetworkPlayerInput : MonoBehaviour
{
    [SerializeField] private float speed = 20f;
    [SerializeField] private float jumpPower = 8f;

    [SerializeField] private Rigidbody viewerRigidbody;
    [SerializeField] private NetworkPlayer networkPlayer;
    [SerializeField] private NetworkObject networkObject;
    [SerializeField] private bool isGrounded = false;

    private float rotationMax = 50f;
    private float rotationSpeed = 200f;

    private void Update()
    {
        // Only the local player's instance with an avatar is driven.
        if (!networkObject.IsLocalPlayer || networkPlayer.avatar == null)
        {
            return;
        }

        isGrounded = RaycastHitVertical(Vector3.down);

        bool left = false;
        bool right = false;
        
        Transform tr = transform;
        if (Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A))
        {
            if (!RaycastHitHorizontal(Vector3.left))
            {
                // Example: speed 20 at 0.016 s per frame adds 0.32 on the ground and 0.256 in the
                // air.
                viewerRigidbody.velocity -= Vector3.right * speed * Time.deltaTime * (isGrounded ? 1 : 0.8f);

                tr.localEulerAngles += Vector3.up * rotationSpeed * Time.deltaTime;
                
                // Turning left raises the yaw, so a yaw between rotationMax and 180 is clamped to
                // 50.
                if (tr.localEulerAngles.y > rotationMax && tr.localEulerAngles.y < 180)
                {
                    tr.localEulerAngles = new Vector3(tr.localEulerAngles.x, rotationMax, tr.localEulerAngles.z);
                }

                left = true;
            }
        }

        if (Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D))
        {
            if (!RaycastHitHorizontal(Vector3.right))
            {
                viewerRigidbody.velocity += Vector3.right * speed * Time.deltaTime * (isGrounded ? 1 : 0.8f);

                tr.localEulerAngles -= Vector3.up * rotationSpeed * Time.deltaTime;
                
                // Turning right lowers the yaw. Example: 0 minus 3.2 reads back as 356.8. Yaws
                // between 180 and 310 (360 minus rotationMax) are clamped to 310.
                if (tr.localEulerAngles.y < 0) tr.localEulerAngles += Vector3.up * 360;

                if (tr.localEulerAngles.y > 180 && tr.localEulerAngles.y < 360 - rotationMax)
                {
                    tr.localEulerAngles = new Vector3(tr.localEulerAngles.x, 360 - rotationMax, tr.localEulerAngles.z);
                }
                
                right = true;
            }
        }

        if (!left && !right)
        {
            // The yaw eases toward zero from either side at 200°/s on the ground and 40°/s in the
            // air. An overshoot past zero, which shows up as above 180 or 360, is snapped to 0.
            if (tr.localEulerAngles.y > 0 && tr.localEulerAngles.y < 180)
            {
                tr.localEulerAngles -= Vector3.up * rotationSpeed * Time.deltaTime * (isGrounded ? 1 : 0.2f);
                
                if (tr.localEulerAngles.y > 180) tr.localEulerAngles = new Vector3(tr.localEulerAngles.x, 0, tr.localEulerAngles.z);
            }

            if (tr.localEulerAngles.y > 180)
            {
                tr.localEulerAngles += Vector3.up * rotationSpeed * Time.deltaTime * (isGrounded ? 1 : 0.2f);
                
                if (tr.localEulerAngles.y > 360) tr.localEulerAngles = new Vector3(tr.localEulerAngles.x, 0, tr.localEulerAngles.z);
            }
        }

        // GetKeyDown fires only on the press frame. The jump is a one-off impulse of jumpPower and
        // is not scaled by deltaTime.
        if (isGrounded && (Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.W)))
        {
            viewerRigidbody.velocity += Vector3.up * jumpPower;
        }
        
        if (networkPlayer.boxCollider != null) networkPlayer.boxCollider.transform.eulerAngles = Vector3.zero;
    }

    /// <summary>
    /// Returns true, meaning blocked, when there is no collider. Otherwise it casts three rays from
    /// the collider centre, spread vertically over the half-height minus 0.01 and reaching half the
    /// width plus 0.01. Example: scale 1 and size (1,2,1) give rays at +0.99, 0 and −0.99 with
    /// length 0.51. At length 0, one centre ray is cast and the break ends the loop; a negative
    /// length casts none.
    /// </summary>
    private bool RaycastHitHorizontal(Vector3 direction)
    {
        if (networkPlayer.boxCollider == null) return true;

        float length = networkPlayer.boxCollider.transform.localScale.y * networkPlayer.boxCollider.size.y / 2 - 0.01f;
        float distance = networkPlayer.boxCollider.transform.localScale.x * networkPlayer.boxCollider.size.x / 2 + 0.01f;
        Vector3 position = transform.position + Vector3.Scale(networkPlayer.boxCollider.transform.localScale, networkPlayer.boxCollider.center);
        for (float offset = -length; offset <= length; offset += length)
        {
            if (Physics.Raycast(position + Vector3.down * offset, direction, distance)) return true;
            if (length <= 0f) break;
        }
        return false;
    }

    /// <summary>
    /// Mirrors the horizontal check with rays spread across the full half-width, each reaching half
    /// the height plus 0.1. With no collider, the player counts as grounded.
    /// </summary>
    private bool RaycastHitVertical(Vector3 direction)
    {
        if (networkPlayer.boxCollider == null) return true;

        float length = networkPlayer.boxCollider.transform.localScale.x * networkPlayer.boxCollider.size.x / 2;
        float distance = networkPlayer.boxCollider.transform.localScale.y * networkPlayer.boxCollider.size.y / 2 + 0.1f;
        Vector3 position = transform.position + Vector3.Scale(networkPlayer.boxCollider.transform.localScale, networkPlayer.boxCollider.center);
        for (float offset = -length; offset <= length; offset += length)
        {
            if (Physics.Raycast(position + Vector3.left * offset, direction, distance)) return true;
            if (length <= 0f) break;
        }
        return false;
    }
}
