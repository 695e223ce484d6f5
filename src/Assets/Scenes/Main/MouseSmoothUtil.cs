/*
 * Smooths mouse look by averaging each axis over the last five samples passed in; the history is
 * static, so every caller shares one window.
 */
using UnityEngine;
using System.Collections.Generic;

public class MouseSmoothUtil {

	static List<float> xRotList = new List<float>();
	static List<float> yRotList = new List<float>();

	public MouseSmoothUtil()
	{
	}

	public static Vector2 CalcNewMouseDelta(float xRot, float yRot){
		xRotList.Add(xRot);
		yRotList.Add(yRot);
		
		if(xRotList.Count > 5){
			xRotList.RemoveAt(0);
		}
		if(yRotList.Count > 5){
			yRotList.RemoveAt(0);
		}
		
		float xRotTotal = 0f;
		float yRotTotal = 0f;
		
		for(int i=0; i<xRotList.Count; i++){
			xRotTotal += xRotList[i];
		}
		for(int i=0; i<yRotList.Count; i++){
			yRotTotal += yRotList[i];
		}


		// Until five samples exist, the average uses fewer, e.g. inputs 2 then 4 give 3.
		float newX = xRotTotal/xRotList.Count;
		float newY = yRotTotal/yRotList.Count;

		return new Vector2(newX, newY);
	}
}
