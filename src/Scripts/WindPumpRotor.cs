/*
 * Slowly turns the pump head to face into the wind and spins the rotor at a constant 40 degrees
 * per second about its local Z axis.
 */
using UnityEngine;

public class WindPumpRotor : MonoBehaviour
{

	Transform headTF;
	Transform rotorTF;

	void Awake ()
	{
		headTF = transform.Find ("PumpHead");
		rotorTF = headTF.Find ("PumpRotor");
	}

	void Update ()
	{
		Vector3 windDir = WeatherController.GetRef ().windDir;
		Quaternion lookRot = Quaternion.LookRotation (-windDir);
		// A factor of 0.01 * deltaTime moves the head only about 1% of the remaining angle each
		// second.
		headTF.rotation = Quaternion.Lerp (headTF.rotation, lookRot, Time.deltaTime*0.01f);
		rotorTF.Rotate (new Vector3 (0.0f, 0.0f, Time.deltaTime * 40.0f)); 
	
	}
}
