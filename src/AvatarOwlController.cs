/*
 * Drives an owl avatar by setting its type, scale and hue exceptions, registering materials found
 * by fixed child paths, and periodically raising its upper body. Awake caches the AvatarOwlBody on
 * the torso and the AvatarOwlEyes on the eyes object for use by OnAgeChanged. In Update, a
 * randomly paced wait alternates with a stand-up counter that lifts the upper body and lowers it
 * again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AvatarOwlController : AvatarInterface
{
    [SerializeField] private GameObject upperBody;
    [SerializeField] private GameObject torso;
    [SerializeField] private GameObject neck;
    [SerializeField] private GameObject head;

    [SerializeField] private GameObject feathers, eyeBrowns, eyes, beak, feet;

    private Vector3 upperBodyStartPos;

    private AvatarOwlBody bodyController;
    private AvatarOwlEyes eyesController;

    private float randomCounter = 0;
    private float randomCounterMax = 20f;
    private float standUpCounter = 0;
    private float standUpCounterMax = (float)Math.PI;

    private void Awake()
    {
        avatarType = Enum.GetName(typeof(AvatarType), AvatarType.OWL);
        defaultScale = 0.15f;
        // In the registration order below, positions 2, 5, 7, 8 and 9 are the first torso
        // sub-part, eye1, eye1's two parts and eye2's first part. Because the hue is held after
        // each of them, both torso sub-parts match, both eyes match, and all four eye parts match.
        noColorShiftAfterMaterialIndex = new List<int>(new[] { 2, 5, 7, 8, 9 });
        upperBodyStartPos = upperBody.transform.localPosition;
        bodyController = torso.GetComponent<AvatarOwlBody>();
        eyesController = eyes.GetComponent<AvatarOwlEyes>();
        RegisterMaterials();
    }

    void RegisterMaterials()
    {
        RegisterMaterial(torso);
        // Materials are located by child index, so this relies on the model hierarchy keeping its
        // child order.
        RegisterMaterial(torso.transform.GetChild(0).GetChild(0));
        RegisterMaterial(torso.transform.GetChild(1).GetChild(0));

        RegisterMaterial(head);

        Transform eye1 = eyes.transform.GetChild(0).GetChild(0);
        Transform eye2 = eyes.transform.GetChild(1).GetChild(0);
        RegisterMaterial(eye1);
        RegisterMaterial(eye2);

        RegisterMaterial(eye1.GetChild(2));
        RegisterMaterial(eye1.GetChild(3));

        RegisterMaterial(eye2.GetChild(2));
        RegisterMaterial(eye2.GetChild(3));

        Transform feather = head.transform.GetChild(0);
        RegisterMaterial(feather.GetChild(0));
        RegisterMaterial(feather.GetChild(1));
        RegisterMaterial(feather.GetChild(2));
    }

    private void Update()
    {
        float currentHeight = 0;
        if (standUpCounter > 0)
        {
            standUpCounter -= Time.deltaTime / 2f;
            if (standUpCounter <= 0)
            {
                randomCounter = 0;
                standUpCounter = 0;
            }

            // The sine of the falling counter would reach 1, but it is capped at 0.15. The body
            // therefore rises quickly, holds 0.15 for most of the cycle, then drops. The counter
            // falls 0.5 per second from pi, so the full stand lasts about 6.3 seconds.
            currentHeight = Mathf.Min(0.15f, Mathf.Sin(standUpCounter));
        }
        else
        {
            if (randomCounter <= randomCounterMax)
            {
                // Each frame adds between half and all of the frame time, so the wait of 20 takes
                // between 20 and 40 seconds, about 27 on average.
                randomCounter += UnityEngine.Random.Range(Time.deltaTime / 2f, Time.deltaTime);
                if (randomCounter > randomCounterMax)
                {
                    standUpCounter = standUpCounterMax;
                }
            }
        }
        upperBody.transform.localPosition = upperBodyStartPos + new Vector3(0, currentHeight, 0);
    }

    public void OnAgeChanged()
    {
        float age = 0;

        Camera.main.transform.Translate(new Vector3(0, age * 1.6f, -age * 4.25f));
        transform.Translate(new Vector3(0, age * 1.35f, 0));

        // This adds to the rest scale in AvatarOwlBody, so the breathing keeps oscillating around
        // the new size.
        bodyController.Scale += new Vector3(age * 0.8f, age, age * 0.8f);

        // The translation is relative to the owl's own transform, so the neck moves along the
        // owl's up axis regardless of the neck's own rotation.
        neck.transform.Translate(new Vector3(0, age * 1.25f, 0), transform);
        head.transform.localScale += new Vector3(age * 0.8f, age * 0.8f, age * 0.8f);
        feathers.transform.localScale -= new Vector3(age * 0.125f, age * 0.125f, age * 0.125f);
        eyeBrowns.transform.Translate(new Vector3(0, 0, -age * 0.12f));
        eyeBrowns.transform.localScale += new Vector3(age * 0.5f, age * 0.5f, age * 0.5f);
        eyes.transform.localScale -= new Vector3(age * 0.1f, age * 0.1f, age * 0.1f);
        // The eye spacing is set through AvatarOwlEyes, which clamps and mirrors the eye
        // positions.
        eyesController.EyeDistance += age / 12f;
        beak.transform.localScale += new Vector3(age * 0.2f, age * 0.5f, age * 0.2f);
        feet.transform.Translate(new Vector3(0, -age * 1.25f, 0), transform);
        feet.transform.localScale += new Vector3(age * 0.65f, age * 0.65f, age * 0.65f);
    }
}
