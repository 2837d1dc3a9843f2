/*
 * Draws the smoothed frame time and frame rate as a label in the top-right corner of the screen.
 */
using UnityEngine;

public class cFPS : MonoBehaviour {
	float deltaTime = 0.0f;

	void Update()
	{
		// A moving average that weights each new frame by 0.1: from an average of 0.02, a 0.03 s
		// frame gives 0.021.
		deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
	}
	
	void OnGUI()
	{
		int w = Screen.width, h = Screen.height;
		
		GUIStyle style = new GUIStyle();
		
		Rect rect = new Rect(w / 2, 0, w / 2, h * 2 / 100);
		style.alignment = TextAnchor.UpperRight;
		style.fontSize = h * 2 / 100;
		style.normal.textColor = Color.white;
		float msec = deltaTime * 1000.0f;
		float fps = 1.0f / deltaTime;
		string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
		GUI.Label(rect, text, style);
	}
}
