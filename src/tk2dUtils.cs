using System;
using UnityEngine;

public class tk2dUtils
{
	public static bool RectIntersectsRect(Rect rect1, Rect rect2)
	{
		// Tests whether the two spans overlap on each axis (each starts before the other ends); Min/Max
		// make it work for rects with negative width or height. Rects that only share an edge don't count.
		bool xOverlap = (Mathf.Min(rect1.xMin, rect1.xMax) < Mathf.Max(rect2.xMin, rect2.xMax) &&
						 Mathf.Max(rect1.xMin, rect1.xMax) > Mathf.Min(rect2.xMin, rect2.xMax));
		bool yOverlap = (Mathf.Min(rect1.yMin, rect1.yMax) < Mathf.Max(rect2.yMin, rect2.yMax) &&
						 Mathf.Max(rect1.yMin, rect1.yMax) > Mathf.Min(rect2.yMin, rect2.yMax));
		if (xOverlap && yOverlap) return true;
		
		return false;
	}
	
	public static Color HSL2RGB(float h, float sl, float l)
	{
		float v;
		float r,g,b;
 
		r = l;
		g = l;
		b = l;
		// v is the largest channel. For l = 0.5 and sl = 1, v = 1 and m = 0, so the hue runs over
		// the full range.
		v = (l <= 0.5f) ? (l * (1.0f + sl)) : (l + sl - l * sl);
		if (v > 0){
			float m, sv, fract, vsf, vsfm;
			int sextant;
 
			m = l + l - v;
			sv = (v - m ) / v;
			h *= 6.0f;
			// The hue is split into six sextants of 60 degrees each. h = 1 gives sextant 6, the
			// same hue as 0 (RGB2HSL gives it for red).
			sextant = (int)h;
			fract = h - sextant;
			vsf = v * sv * fract;
			vsfm = m + vsf;
  
			switch (sextant) {
			case 0: 
			case 6: 
					r = v;
					g = vsfm;
					b = m;
					break;
			case 1: 
					r = v - vsf;
					g = v;
					b = m;
					break;
			case 2: 
					r = m;
					g = v;
					b = vsfm;
					break;
			case 3: 
					r = m;
					g = v - vsf;
					b = v;
					break;
			case 4: 
					r = vsfm;
					g = m;
					b = v;
					break;
			case 5: 
					r = v;
					g = m;
					b = v - vsf;
					break;
			}
		}

		return new Color(r,g,b,1);
	}
	
	public static void RGB2HSL(Color colour, out float h, out float s,  out float l)
	{
		h = 0;
		s = 0;
		l = 0;
		
		float cmax, cmin, c;
		
		cmax = Mathf.Max(colour.r, colour.g);
		cmax = Mathf.Max(cmax, colour.b);
		cmin = Mathf.Min(colour.r, colour.g);
		cmin = Mathf.Min(cmin, colour.b);
		l = (cmin + cmax) * 0.5f;
		
		// A black input leaves hue and saturation at zero, and the division by c below is never
		// reached.
		if (l <= 0.0f) return;
		
		c = cmax - cmin;
		s = c;
		
		if (s > 0.0f) {
			s /= (l <= 0.5f) ? (cmax + cmin) : (2.0f - cmax - cmin);
		} else {
			return;
		}
		
		float rc;
		float gc;
		float bc;
		
		rc = (cmax - colour.r) / c;
		gc = (cmax - colour.g) / c;
		bc = (cmax - colour.b) / c;
		
        if (colour.r == cmax)
            h = (colour.g == cmin ? 5.0f + bc : 1.0f - gc);
        else if (colour.g == cmax)
            h = (colour.b == cmin ? 1.0f + rc : 3.0f - bc);
        else
            h = (colour.r == cmin ? 3.0f + gc : 5.0f - rc);
 
       // The hue is in sextant units 0..6 and is scaled to 0..1 to match HSL2RGB.
       h = (h / 6.0f);		
	}

	public static float fastInverseSqrRoot(float number)
	{
        float x = number * 0.5F;
        float y = number;
		
        int i = BitConverter.ToInt32(BitConverter.GetBytes(y), 0);

        // Halving the exponent through the integer bits gives a first guess at 1/sqrt(number). One
        // Newton step then refines it. Example: for 4 the result is about 0.5.
        i = 0x5f3759df - (i >> 1);
 
        y = BitConverter.ToSingle(BitConverter.GetBytes(i), 0);
        y = y * (1.5f - (x * y * y));
 
        return y;
	}
}
