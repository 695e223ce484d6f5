/*
 * Lets rain put out a fire that is open to the sky. When the ResourceUser turns on, heat resets to
 * maxHeat. Each rainy frame under open sky, heat drops by rainIntensity times the frame time, and
 * once it reaches zero the resource user is turned off.
 */
using UnityEngine;

public class Fireplace : MonoBehaviour
{
    private bool hasSkySight;
    private WeatherController wc;
    private ResourceUser resUser;

    private bool burning;
    private float heat;
    private float maxHeat = 15f;

    void Awake()
    {
        resUser = GetComponent<ResourceUser>();
        wc = WeatherController.GetRef();
    }

    void Start()
    {
        hasSkySight = SurfaceUtil.HasSkySight(transform);
    }

    void Update()
    {
        if(!resUser.IsActive())
        {
            burning = false;
            return;
        }

        if(!burning)
        {
            burning = true;
            heat = maxHeat;
        }

        if(hasSkySight && wc.raining)
        {
            float intensity = wc.rainIntensity;
            heat -= Time.deltaTime * intensity;
            if(heat <= 0)
            {
                //stop the fireplace:
                resUser.Deactivate();
            }
        }
    }
}
