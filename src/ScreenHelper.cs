/*
 * Converts a rectangle given as fractions of the screen into pixels, e.g. (0.5, 0, 0.25, 0.1) on
 * 800x600 gives (400, 0, 200, 60).
 */
using UnityEngine;

public static class ScreenHelper {
	
	public static Rect screenRect(float tx, float ty, float tw, float th) {
		
		float x = tx * Screen.width;
		float y = ty * Screen.height;
		float w = tw * Screen.width;
		float h = th * Screen.height;
		
		return new Rect(x, y, w, h);
	}
}
