/*
 * On Awake, registers the material of every renderer on this object and its children for
 * recoloring, and uses a default scale of 0.5.
 */
using UnityEngine;

public class AvatarCustomController : AvatarInterface
{
    void Awake()
    {
        defaultScale = 0.5f;
        RegisterMaterials();
    }

    void RegisterMaterials()
    {
        foreach (Renderer renderer in GetComponentsInChildren<Renderer>())
        {
            RegisterMaterial(renderer);
        }
    }
}
