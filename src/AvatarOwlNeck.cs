/*
 * Adds occasional sideways head tilts to the owl's look-at neck. After a randomly paced wait of
 * 10, a counter falls from pi at half speed. rotZ follows sin(counter) × 60, capped at 35 degrees,
 * in a randomly chosen direction. base.Update then combines this roll with the clamped look-at
 * rotation.
 */
using System;
using UnityEngine;

public class AvatarOwlNeck : AvatarNeck
{
    private float randomCounter = 0;
    private float randomCounterMax = 10;
    private float neckSideCounter = 0;
    private float neckSideCounterMax = (float)Math.PI;
    private int neckSideDirection = 1;

    protected override void Update()
    {
        // rotZ is reset every frame so the roll is zero between tilts, before the base class reads
        // it.
        rotZ = 0;
        if (neckSideCounter > 0)
        {
            neckSideCounter -= Time.deltaTime / 2f;
            if (neckSideCounter <= 0)
            {
                randomCounter = 0;
                neckSideCounter = 0;
            }

            rotZ = neckSideDirection * Mathf.Min(35, Mathf.Sin(neckSideCounter) * 60);
        }
        else
        {
            if (randomCounter <= randomCounterMax)
            {
                randomCounter += UnityEngine.Random.Range(Time.deltaTime / 2f, Time.deltaTime);
                if (randomCounter > randomCounterMax)
                {
                    neckSideCounter = neckSideCounterMax;
                    // Either direction is equally likely.
                    neckSideDirection = UnityEngine.Random.Range(0f, 1f) > 0.5 ? 1 : -1;
                }
            }
        }

        base.Update();
    }
}
