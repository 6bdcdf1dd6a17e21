/*
 * Sets up the bear avatar on Awake by recording its type name and a unit scale, then registering
 * the body renderer's first material for recoloring.
 */
using System;
using UnityEngine;

public class AvatarBearController : AvatarInterface
{
    [SerializeField] private GameObject body;

    private void Awake()
    {
        avatarType = Enum.GetName(typeof(AvatarType), AvatarType.BEAR);
        defaultScale = 1f;
        RegisterMaterials();
    }

    private void RegisterMaterials()
    {
        materials.Add(body.GetComponent<Renderer>().materials[0]);
    }
}
