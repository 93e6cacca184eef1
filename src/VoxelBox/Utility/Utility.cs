/*
 * Converts colours between HSV and RGB, and provides a generic Clamp extension that bounds the
 * converted channels. HSVToRGB takes hue, saturation and value as fractions in 0..1 and returns an
 * opaque WPF Color. RGBtoHSV takes channel fractions and returns a three-item list ordered hue,
 * saturation, value, with hue scaled the same way, so the output of one can be passed to the
 * other.
 */
using System;
using System.Collections.Generic;

using System.Windows.Media.Media3D;
using System.Windows.Media;

namespace VoxelBox.Utility
{
	public static class Utility
	{
		public static Color HSVToRGB(float H, float S, float V) {
			float hh, p, q, t, ff;
			long i;
			Color outcol = new Color ();
			Color back = Color.FromRgb (0, 0, 0);

			if (S == 0.0f) {
				return Color.FromRgb (Convert.ToByte (V * 255f), Convert.ToByte (V * 255f), Convert.ToByte (V * 255f));
			}

			if (V == 0.0f) {
				return back;
			}

			// new Color() has alpha 0, while FromRgb sets alpha 255, so starting from back makes
			// the result opaque before R, G and B are written.
			outcol = back;

			hh = H * 6.0f;
			i = (long)Math.Floor (hh);
			ff = hh - i;

			p = V * (1f - S);
			q = V * (1f - (S * ff));
			t = V * (1f - (S * (1f - ff)));

			float outr = 0f;
			float outg = 0f;
			float outb = 0f;

			// The sector number i+1 decides which channel gets V, p, q or t. H in [0,1) gives
			// cases 1 to 6, case 0 covers hues from -1/6 up to 0, and case 7 covers H of 1. For
			// example, H 0.5, S 1, V 1 gives hh 3, i 3, ff 0, p 0 and q 1, so case 4 yields cyan
			// (0, 255, 255).
			switch (i + 1) {
			case 0:
				outr = V;
				outg = p;
				outb = q;
				break;
			case 1:
				outr = V;
				outg = t;
				outb = p;
				break;
			case 2:
				outr = q;
				outg = V;
				outb = p;
				break;
			case 3:
				outr = p;
				outg = V;
				outb = t;
				break;
			case 4:
				outr = p;
				outg = q;
				outb = V;
				break;
			case 5:
				outr = t;
				outg = p;
				outb = V;
				break;
			case 6:
				outr = V;
				outg = p;
				outb = q;
				break;
			case 7:
				outr = V;
				outg = t;
				outb = p;
				break;
			}

			// Clamping before scaling keeps each value within 0..255, so Convert.ToByte, which
			// rounds to nearest, cannot overflow.
			outr = outr.Clamp (0f, 1f) * 255f;
			outg = outg.Clamp (0f, 1f) * 255f;
			outb = outb.Clamp (0f, 1f) * 255f;

			outcol.R = Convert.ToByte (outr);
			outcol.G = Convert.ToByte (outg);
			outcol.B = Convert.ToByte (outb);

			return outcol;
		}

		public static List<float> RGBtoHSV(float r, float g, float b){
			float max = (r > g ? r : g);
			max = (b > max ? b : max);
			float min = (r < g ? r : g);
			min = (b < min ? b : min);
			float c = max - min;
			List<float> HSV = new List<float> ();
			HSV.Add (1f);
			HSV.Add (1f);
			HSV.Add (1f);
			// hue
			if (c == 0) {
				HSV [0] = 0f;
			} else if (max == r) {
				// C# % keeps the sign of the dividend, so when blue exceeds green the hue is
				// negative. For r 1, g 0, b 0.5 it gives about -0.0833, which HSVToRGB maps
				// through its case 0 back to (255, 0, 128).
				HSV [0] = (0.16666667f) * (((g - b) / c) % 6);
			} else if (max == g) {
				HSV [0] = (0.16666667f) * ((b - r) / c + 2);
			} else if (max == b) {
				HSV [0] = (0.16666667f) * ((r - g) / c + 4);
			}

			// Saturation
			if (max == 0) {
				// Black (max 0) would divide by zero, so its saturation is fixed at 0.
				HSV [1] = 0;
			} else {
				HSV [1] = c / max;
			}

			HSV [2] = max;
			return HSV;
		}

		public static T Clamp<T>(this T val, T min, T max) where T : IComparable<T>{
			if (val.CompareTo (min) < 0) {
				return min;
			} else if (val.CompareTo (max) > 0) {
				return max;
			} else {
				return val;
			}
		}
	}
}
