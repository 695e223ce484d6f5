using UnityEngine;

// marks an island: flotsam drifts to the nearest one, and its surf sound (if any) plays there
public class IslandSound : MonoBehaviour
{
    private void Start()
    {
        AudioSource surf = GetComponent<AudioSource>();
        if (surf != null)
            surf.Play();
    }
}
