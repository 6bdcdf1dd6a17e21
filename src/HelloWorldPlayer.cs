using MLAPI;
using UnityEngine;

public class HelloWorldPlayer : NetworkBehaviour
{
    // Puts the player at a new random place on the ground.
    public void Move()
    {
        transform.position = new Vector3(Random.Range(-3f, 3f), 0f, Random.Range(-3f, 3f));
    }
}
