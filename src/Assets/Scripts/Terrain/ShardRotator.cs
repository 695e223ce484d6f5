/*
 * Spins the object about its local forward axis at 20 degrees per second.
 */
using UnityEngine;

public class ShardRotator : MonoBehaviour
{
    public ShardRotator()
    {
    }

    private void Update()
    {
        transform.Rotate(Vector3.forward, Time.deltaTime * 20);
    }
}
