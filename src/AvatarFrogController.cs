/*
 * Inflates and deflates a frog's bubble at random intervals. Awake records the bubble's rest Y
 * scale and starts the wait counter at a random point up to 1.2. Update adds a random half-to-full
 * frame time each frame until the counter passes 1.2. It then runs a bubble counter from pi down
 * to zero at 2 per second, sizing the bubble from it.
 */
using System;
using UnityEngine;

public class AvatarFrogController : AvatarInterface
{
    [SerializeField] private Transform frogModel;
    [SerializeField] private Transform frogBubble;

    private float randomCounter = 0;
    private float randomCounterMax = 1.2f;
    private float bubbleCounter = 0;
    private float bubbleCounterMax = (float)Math.PI;
    private float bubbleDefaultYScale;
    private float halfPi = (float)Math.PI / 2f, threeQuarterPi = (float)Math.PI * (3f / 4f);

    private void Awake()
    {
        avatarType = Enum.GetName(typeof(AvatarType), AvatarType.FROG);
        defaultScale = 1f;
        bubbleDefaultYScale = frogBubble.localScale.y;
        randomCounter += UnityEngine.Random.Range(0f, randomCounterMax);
        RegisterMaterials();
    }

    void RegisterMaterials()
    {
        RegisterMaterial(frogModel);
        RegisterMaterial(frogBubble);
    }

    private void Update()
    {
        if (bubbleCounter > 0)
        {
            bubbleCounter -= Time.deltaTime * 2;
            if (bubbleCounter <= 0)
            {
                randomCounter = 0;
                bubbleCounter = 0;
            }

            // As the counter falls from pi to 3pi/4, t = 2(pi − counter) rises from 0 to pi/2, so
            // the bubble grows to full size. t then holds at pi/2 until the counter drops below
            // pi/2, and after that the bubble shrinks along sin(counter). For example, a counter
            // of 2.9 gives t ≈ 0.48 and a scale ≈ 0.46 of rest.
            float t = (bubbleCounter > halfPi) ? ((bubbleCounter > threeQuarterPi) ? (((float)Math.PI - bubbleCounter) * 2) : halfPi) : bubbleCounter;
            // Adding 0.001 keeps the Y scale from reaching exactly zero at the end of a cycle.
            float distance = Mathf.Sin(t) * bubbleDefaultYScale + 0.001f;
            frogBubble.localScale = new Vector3(frogBubble.localScale.x, distance, frogBubble.localScale.z);
        }
        else
        {
            if (randomCounter <= randomCounterMax)
            {
                randomCounter += UnityEngine.Random.Range(Time.deltaTime / 2f, Time.deltaTime);
                if (randomCounter > randomCounterMax)
                {
                    bubbleCounter = bubbleCounterMax;
                }
            }
        }
    }
}
