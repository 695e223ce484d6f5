/*
 * Adds buoyancy to a Rigidbody after SetInWater is called. Each physics step, a centre of mass
 * below y = 0 marks the body as floating, and it is then pushed up through the children of a
 * "floatForces" child or by one central force that cancels gravity.
 */
using UnityEngine;

public class Floater : MonoBehaviour
{
    protected Rigidbody rgb;

    protected bool inWater;
    protected bool floating;

    private Transform forcePoints;

    void Awake()
    {
        Init();
    }

    public void Init()
    {
        rgb = gameObject.GetComponent<Rigidbody>();

        forcePoints = transform.Find("floatForces");
    }

    public bool IsInWater()
    {
        return inWater;
    }

    public bool IsFloating()
    {
        return floating;
    }

    void FixedUpdate()
    {
        DoFloat();
    }

    protected void DoFloat()
    {
        if (inWater)
        {
            Vector3 worldCenterOfMass = rgb.worldCenterOfMass;

            //if floating, add some stable forces:
            if (worldCenterOfMass.y < 0)
            {
                floating = true;
            }
            else
            {
                floating = false;
            }

            if (floating)
            {
                Vector3 neutralForce = -Physics.gravity * rgb.mass;

                if (worldCenterOfMass.y <= 0)
                {
                    // Extra lift grows with depth: being 1 unit below the surface adds 0.5 times
                    // mass.
                    neutralForce.y += -worldCenterOfMass.y / 2 * rgb.mass;
                }

                if (forcePoints != null)
                {
                    for (int i = 0; i < forcePoints.childCount; i++)
                    {
                        Vector3 curPointPos = forcePoints.GetChild(i).position;

                        // add some "damping"
                        float factor = (1 - curPointPos.y * 2) / forcePoints.childCount;

                        if (factor > 0)
                        {
                            // Subtracting 0.7 of the vertical velocity damps the bobbing.
                            Vector3 upforce = -Physics.gravity * (factor - rgb.velocity.y * 0.7f);
                            rgb.AddForceAtPosition(upforce, curPointPos, ForceMode.VelocityChange);
                        }
                    }
                }
                else
                {
                    rgb.AddForce(neutralForce, ForceMode.Force);
                }
            }
        }
    }

    public void StopFloating()
    {
        inWater = false;
        floating = false;
    }

    public void SetInWater()
    {
        inWater = true;
    }
}
