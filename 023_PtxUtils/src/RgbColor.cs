/*
 * Holds a color packed into one int as alpha, red, green, blue bytes from high to low, with byte
 * accessors, a relative luminance measure and conversion to System.Drawing.Color. A static check
 * combines the registry accent color with that luminance to decide whether the accent is dark.
 */
using System;
using Microsoft.Win32;

namespace PtxUtils
{
	public struct RgbColor
	{
		private readonly int value;

		public RgbColor(int red, int green, int blue, int alpha = 255)
		{
			if (red < 0 || red > 255)
				throw new ArgumentOutOfRangeException("red");
			if (green < 0 || green > 255)
				throw new ArgumentOutOfRangeException("green");
			if (blue < 0 || blue > 255)
				throw new ArgumentOutOfRangeException("blue");
			if (alpha < 0 || alpha > 255)
				throw new ArgumentOutOfRangeException("alpha");
			// The components never overlap, so adding them packs the color; e.g. red 255, green
			// 128, blue 0, alpha 255 gives 0xFFFF8000, and any alpha above 127 makes the stored
			// int negative.
			value = ((alpha & 0xff) << 24) + ((red & 0xff) << 16) + ((green & 0xff) << 8) + (blue & 0xff);
		}

		public RgbColor(int rgb, int alpha)
		{
			if (alpha < 0 || alpha > 255)
				throw new ArgumentOutOfRangeException("alpha");
			if (rgb < 0 || rgb > 0xffffff)
				throw new ArgumentOutOfRangeException("rgb");
			// Limiting rgb to 24 bits keeps it out of the alpha byte.
			value = ((alpha & 0xff) << 24) + rgb;
		}

		/// <summary>
		/// The value is stored as given, with no range checks.
		/// </summary>
		public RgbColor(int argb)
		{
			value = argb;
		}

		public int ARGB
		{
			get { return value; }
		}

		public byte R
		{
			get { return (byte) ((value >> 16) & 0xff); }
		}

		public byte G
		{
			get { return (byte) ((value >> 8) & 0xff); }
		}

		public byte B
		{
			get { return (byte) (value & 0xff); }
		}

		public byte A
		{
			get { return (byte) ((value >> 24) & 0xff); }
		}

		/// <summary>
		/// Gets the relative luminance between 0 and 1.0
		/// http://www.w3.org/TR/WCAG20/#relativeluminancedef
		/// </summary>
		public float Luminance
		{
			get
			{
				var optR = R/255F;
				// Each channel is scaled to 0..1 and linearized: small values are divided by
				// 12.92, larger ones go through the 2.4 power curve. For white, each channel gives
				// 1.0, and the weights sum to a luminance of 1.0.
				optR = optR <= 0.03928F ? optR/12.92F : (float) Math.Pow((optR + 0.055F)/1.055F, 2.4);
				var optG = G/255F;
				optG = optG <= 0.03928F ? optG/12.92F : (float) Math.Pow((optG + 0.055F)/1.055F, 2.4);
				var optB = B/255F;
				optB = optB <= 0.03928F ? optB/12.92F : (float) Math.Pow((optB + 0.055F)/1.055F, 2.4);

				// For the sRGB colorspace, the relative luminance of a color is defined as:
				return optR*0.2126F + optG*0.7152F + optB*0.0722F;
			}
		}

		public static bool IsWindowsAccentColorDark()
		{
			var accentColorABGR = OtherUtils.As<int>(RegistryU.GetValIfExists(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\DWM\AccentColor"));
			var colorPrevalence = OtherUtils.As<int>(RegistryU.GetValIfExists(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\DWM\ColorPrevalence"));

			// Don't choose dark font if user has default lack of color
			if (accentColorABGR == 0 || colorPrevalence == 0)
				return false;

			var color = FromABGR(accentColorABGR);

			return color.Luminance <= 0.22F;
		}

		/// <summary>
		/// Reverses the byte order, so the low byte becomes red and the third byte blue; 0xFF0000FF
		/// yields opaque red. The byte casts keep every argument within the constructor's 0..255
		/// check.
		/// </summary>
		public static RgbColor FromABGR(int agrb)
		{
			return new RgbColor((byte)(agrb & 0xff), (byte)((agrb >> 8) & 0xff), (byte)((agrb >> 16) & 0xff),
				(byte)((agrb >> 24) & 0xff));
		}

		public static readonly RgbColor Black = new RgbColor(0, 0, 0);

		public override string ToString()
		{
			return $"ARGB({A},{R},{G},{B})";
		}

		public System.Drawing.Color ToColor()
		{
			return System.Drawing.Color.FromArgb(ARGB);
		}
	}
}
