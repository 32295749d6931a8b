/*
 * Counts a private timer down each fixed step and records its value rounded to whole seconds (2.6
 * s becomes 3) whenever that rounded value changes.
 */
using UnityEngine;

public class Timer : MonoBehaviour
{
	private float timer;
	private int iLastTime = 9999;
	
	
	void FixedUpdate()
    {
        if (timer > 0)
		{
			
			int iTimeCurrent = (int)(timer + 0.5f);
			if(iTimeCurrent != iLastTime)
			{
				iLastTime = iTimeCurrent ;
			}
            timer -= Time.deltaTime;
        }
    }
	
	private void SetTimer(float seconds)
    {
        timer = seconds;
		iLastTime = 9999;
    }
}
