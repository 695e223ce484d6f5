/*
 * Spins this object about its up axis at 10, or 20 when fast, degrees per second. It also pulls
 * the CamPos child in toward the pivot when geometry lies between them.
 */
using UnityEngine;

public class CamRotator : MonoBehaviour
{

    public bool fast;

    private Transform tf;
    private Transform camPos;
    private Vector3 offset;

    private LayerMask layerMask;

    void Awake()
    {
        this.tf = transform;
        this.camPos = tf.Find("CamPos");
        this.offset = camPos.localPosition;
        layerMask = (1 << 8);
    }

    void Update()
    {
        int rotSpeed = 10;
        if (fast)
        {
            rotSpeed = 20;
        }
        tf.Rotate(Vector3.up, rotSpeed * Time.deltaTime);

        // Casts from the pivot along the rotated offset for up to 110 units, against layer index 8
        // only. On a hit the camera moves to the hit point; otherwise it returns to its starting
        // offset.
        Vector3 camCheckDir = tf.TransformDirection(offset);

        RaycastHit hit;
        bool collided = Physics.Raycast(tf.position, camCheckDir, out hit, 110, layerMask);
        if (collided)
        {
            camPos.position = hit.point;
        }
        else
        {
            camPos.localPosition = offset;
        }
    }
}
