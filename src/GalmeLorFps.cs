/*
 * Shows frame-rate statistics in a TextMesh. Each frame's fps is stored in a 200-slot buffer where
 * every entry expires one second after it is written, so minimum, maximum and average cover
 * roughly the last second. A separate ring buffer holds the last 200 frame times in milliseconds
 * and reports their maximum.
 */
using UnityEngine;

public class GalmeLorFps : MonoBehaviour
{
	
	public TextMesh txt;
	
	private float[] fpsVals = new float[BUFOR_LENGTH];
	private float[] fpsValsValidityTime = new float[BUFOR_LENGTH];
	private float[] updateTimes = new float[BUFOR_LENGTH];
	
	private int updateTimesIndex = 0;
	private float maxUpdateTime = 0;
	private const int BUFOR_LENGTH = 200;
	private float fps = 0;
	private float minFps = 0;
	private float maxFps = 0;
	private float averageFps = 0;
	private int averageFpsCounter = 0;
	private bool enterFps = false;
	private string parseParam = "F1";
	
	private int targetFps = 0;
	private int targetFpsIndex = 0;
	private int[] targetFpsValues = {15, 20, 25, 30, 45, 60};
	
	// Use this for initialization
	void Start ()
	{
		Application.targetFrameRate = 60;
		targetFps = Application.targetFrameRate;
		targetFpsIndex = 0;
		for(int i = 0; i < BUFOR_LENGTH; i++)
		{
			// Marking every slot as already expired lets the first frames claim them at once.
			fpsValsValidityTime[i] = -1;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		enterFps = true;
		fps = (1 / Time.deltaTime);
		minFps = float.MaxValue;
		maxFps = float.MinValue;
		averageFps = 0;
		averageFpsCounter = 0;
		
		updateTimes[updateTimesIndex] = Time.deltaTime*1000;
		updateTimesIndex++;
		if(updateTimesIndex >= updateTimes.Length)
			updateTimesIndex = 0;
		
		maxUpdateTime = 0;
		for(int i = 0; i < BUFOR_LENGTH; i++)
		{
			if(enterFps)
			{
				// Only the first expired slot takes this frame's value; enterFps then drops to
				// false, so later expired slots are zeroed instead. At 60 fps about 60 slots stay
				// live, so COUNTED FPS reads about 60.
				if(fpsValsValidityTime[i] < Time.time)
				{
					fpsValsValidityTime[i] = Time.time + 1;
					fpsVals[i] = fps;
					enterFps = false;
				}
			}
			else
			{
				if(fpsValsValidityTime[i] < Time.time)
					fpsVals[i] = 0;
			}
			// Zero marks an empty slot, so those slots are left out of the minimum, maximum and
			// average.
			if(fpsVals[i] != 0)
			{
				averageFps += fpsVals[i];
				averageFpsCounter++;
				if(minFps > fpsVals[i])
				{
					minFps = fpsVals[i];
				}
				if(maxFps < fpsVals[i])
				{
					maxFps = fpsVals[i];
				}
			}
			if(maxUpdateTime < updateTimes[i])
				maxUpdateTime = updateTimes[i];
		}
		
		txt.text = "FPS: "+fps.ToString(parseParam)+
			"\nCOUNTED FPS: "+averageFpsCounter+
			"\nAVERAGE FPS: "+(averageFps/averageFpsCounter).ToString(parseParam)+
			"\nMIN FPS: "+minFps.ToString(parseParam)+
			"\nMAX FPS: "+maxFps.ToString(parseParam)+
			"\nmaxUpdTime = "+maxUpdateTime.ToString(parseParam);
	}
}
