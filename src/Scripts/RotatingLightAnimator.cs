/*
 * Animates every child transform as a light that spins around its Y axis and bobs on a sine wave,
 * using per-child amplitudes, bob speeds and spin speeds randomised once in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class RotatingLightAnimator : MonoBehaviour {



	float[] amps;

	float[] ampSpeeds;

	int[] rotSpeeds;

	Transform[] lights;	

	void Awake ()
	{
		// Later children bob higher: child 0 gets 0.5 to 0.7 and child 1 gets 0.7 to 0.9.
		amps = new float[transform.childCount];
		for(int i=0;i<transform.childCount; i++)
		{
			amps[i] = 0.5f+0.2f*i + Random.Range(0.0f,0.2f);
		}

		ampSpeeds = new float[transform.childCount];
		for(int i=0;i<transform.childCount; i++)
		{
			ampSpeeds[i] = 1.0f+ Random.Range(-0.2f,0.2f);
		}

		rotSpeeds = new int[transform.childCount];
		for(int i=0;i<transform.childCount; i++)
		{
			// In degrees per second; the int Random.Range excludes 20, so child 0 spins at 50 to
			// 69.
			rotSpeeds[i] = (50+50*i) + Random.Range(0,20);
		}

		// Children are captured once here, so ones added later are not animated.
		lights = new Transform[transform.childCount];
		for(int i=0;i<transform.childCount; i++)
		{
			lights[i] = transform.GetChild(i);
		}
	}

	void Update ()
	{
		for (int i = 0; i < lights.Length; i++) {		
				UpdateLight (lights [i], amps [i], ampSpeeds [i], rotSpeeds [i]);
		}
	}


	void UpdateLight (Transform t, float amp, float ampSpeed, float rotSpeed)
	{
		Vector3 rot = new Vector3(0.0f,Time.deltaTime*rotSpeed,0.0f);
		t.Rotate (rot);
		Vector3 upPos = t.localPosition;
		// The sine replaces local Y instead of adding to it, so each light bobs around local Y
		// zero.
		upPos.y = Mathf.Sin (Time.time*ampSpeed) * amp;
		t.localPosition = upPos;

	}

}
