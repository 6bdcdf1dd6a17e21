/*
 * Sets up the cat avatar on Awake by recording its type name and a unit scale, then registering
 * the body renderer's second material for recoloring.
 */
using System;
using UnityEngine;

public class AvatarCatController : AvatarInterface
{
    [SerializeField] private GameObject body;

    private void Awake()
    {
        avatarType = Enum.GetName(typeof(AvatarType), AvatarType.CAT);
        defaultScale = 1f;
        RegisterMaterials();
    }

    private void RegisterMaterials()
    {
        materials.Add(body.GetComponent<Renderer>().materials[1]);
    }
}
