/*
 * Draws a developer-build overlay in cyan, with the measured frame rate in the top-right corner
 * and a stored elapsed time in the top-left. Start registers the static instance and builds the
 * label styles. Update then averages frames over each interval, and OnGUI draws the latest values.
 * Both Update and OnGUI check the developerBuild flag first.
 */
using UnityEngine;

public class FrameRateCounter: MonoBehaviour {
	
	public static FrameRateCounter inst;
	
	public float updateInterval = 0.5f;
	private float _timeLeft;
	private float _fps;
	private float timePassed = 0;

	private GUIStyle style;
	private GUIStyle style2;
	private Rect rect;
	private Rect rect2;
	
	private int frameCounter;
	
	private void Start() {
		inst = this;
		SetEnabled(Singleton<BuildTypeSettings>.Instance.developerBuild);
	}

	public void SetEnabled(bool enabled)
	{
		if(!enabled)
			return;
		
		_timeLeft = updateInterval;
		frameCounter = 0;

		// Label height is 8% of the screen height, truncated, so a 1920-pixel-tall screen gives
		// 153-pixel text.
		int height = (int)(Screen.height * 0.08f);
		rect = new Rect(0f, 0f, Screen.width, height);
		rect2 = new Rect(0f, 0f, Screen.width, height);
		style = new GUIStyle();
		style.alignment = TextAnchor.UpperRight;
		style.fontSize = height;
		style.fontStyle = FontStyle.Bold;
		style.normal.textColor = Color.cyan;

		style2 = new GUIStyle();
		style2.alignment = TextAnchor.UpperLeft;
		style2.fontSize = height;
		style2.fontStyle = FontStyle.Bold;
		style2.normal.textColor = Color.cyan;
	}
	
	void Update()
	{
		if(!Singleton<BuildTypeSettings>.Instance.developerBuild)
			return;

		_timeLeft -= Time.deltaTime;

		frameCounter++;
		if(_timeLeft <= 0.0) {
			// The average uses the time that actually elapsed, not the nominal interval. With a
			// 0.5 interval, 30 frames counted when the timer reaches -0.01 give 30/0.51, about
			// 58.8, which is drawn as 58.
			_fps = 1 / ((updateInterval - _timeLeft)/frameCounter);
			_timeLeft = updateInterval;
			frameCounter = 0;
		}
	}
	
	private void OnGUI() 
	{
		if(Singleton<BuildTypeSettings>.Instance.developerBuild)
		{
			GUI.Label(rect, "" + (int)_fps, style);
			GUI.Label(rect2, "" + (int)timePassed, style2);
		}
	}

	public void SetTimePassed()
	{
		timePassed = Time.realtimeSinceStartup;
	}
}
