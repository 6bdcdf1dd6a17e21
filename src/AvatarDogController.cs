/*
 * Animates a dog avatar's panting tongue and chooses how its body materials are recolored. Awake
 * sets the type, the scale and the hue-shift exceptions, then registers the torso, neck and head
 * materials in that order, which is the order SetColor walks them. Update alternates a short wait
 * with one pant, moving the tongue down and forward along a sine half-wave.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AvatarDogController : AvatarInterface
{
    [SerializeField] private GameObject torso;
    [SerializeField] private GameObject neck;
    [SerializeField] private GameObject head;
    [SerializeField] private GameObject tongue;
    [SerializeField] private GameObject nose;

    [SerializeField] private float pantDistance = 0.001f, pantSpeed = 25f;

    private float randomCounter = 0;
    private float randomCounterMax = 0.01f;
    private float tongueOutCounter = 0;
    private float tongueOutCounterMax = (float)Math.PI;

    private void Awake()
    {
        avatarType = Enum.GetName(typeof(AvatarType), AvatarType.DOG);
        defaultScale = 1f;
        // These are 1-based positions in the material list. With three materials registered, 2
        // means the head keeps the neck's hue instead of shifting further.
        noColorShiftAfterMaterialIndex = new List<int>(new[] { 2, 5, 7, 8, 9 });
        RegisterMaterials();
    }

    void RegisterMaterials()
    {
        RegisterMaterial(torso);
        RegisterMaterial(neck);
        RegisterMaterial(head);
    }

    private void Update()
    {
        float distance = 0;
        // Once the wait passes 0.01 s, the counter starts at pi and falls by pantSpeed per second.
        // With 25, one pant lasts about 0.13 s, and reaching zero restarts the wait.
        if (tongueOutCounter > 0)
        {
            tongueOutCounter -= Time.deltaTime * pantSpeed;
            if (tongueOutCounter <= 0)
            {
                randomCounter = 0;
                tongueOutCounter = 0;
            }

            distance = Mathf.Sin(tongueOutCounter) * pantDistance;
        }
        else
        {
            if (randomCounter <= randomCounterMax)
            {
                randomCounter += Time.deltaTime;
                if (randomCounter > randomCounterMax)
                {
                    tongueOutCounter = tongueOutCounterMax;
                }
            }
        }

        // Outside a pant the distance is 0, which puts the tongue back at its local origin.
        tongue.transform.localPosition = new Vector3(0, -distance, distance);
    }
}
