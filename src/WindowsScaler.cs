/*
 * Returns a scale of at most 1 that shrinks a window taller than a reference width, which is 960
 * for screens with a height/width ratio under 1.5 and 640 times the ratio otherwise.
 */
using UnityEngine;

public class WindowsScaler
{
    public static float GetScale(float windowHeight)
    {
        float ratio = 1.0f;
        float screenRatio = (float)Screen.height / (float)Screen.width;
		float windowWidth;

		if (screenRatio < 1.5f)
		{
			windowWidth = 960f;
		}
		else
		{
			windowWidth = 640f*screenRatio;
		}
		// Example: a 640x1136 portrait screen gives ratio 1.775 and width 1136, so a window 1200
		// tall gets 1136/1200 ≈ 0.947.
		if (windowWidth < windowHeight)
		{
			ratio = windowWidth / windowHeight;
		}
        return ratio;
    }
}
