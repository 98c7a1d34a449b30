/*
 * Converts between Unity colors and packed integers or hex strings; FromRGB, FromRGBA and FromHex
 * are plain static helpers, while ToHex and ToInt are extension methods.
 */
using System.Globalization;
using UnityEngine;

namespace TeldeTor{
	
	public static class ColorExtension{

		/// <summary>
		/// Reads the low 24 bits as 0xRRGGBB, e.g. 0xFF8000 gives r=1, g≈0.502, b=0, with alpha
		/// left at 1.
		/// </summary>
		public static Color FromRGB(uint value){
			uint r = (value >> 16) & 0xFF;
			uint g = (value >> 8) & 0xFF;
			uint b = (value) & 0xFF;
			return new Color(r / 255f, g / 255f, b / 255f);
		}

		/// <summary>
		/// Expects alpha in the lowest byte, so 0xFF000080 gives r=1 and a≈0.502.
		/// </summary>
		public static Color FromRGBA(uint value){
			uint r = (value >> 24) & 0xFF;
			uint g = (value >> 16) & 0xFF;
			uint b = (value >> 8) & 0xFF;
			uint a = (value) & 0xFF;
			return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
		}

		/// <summary>
		/// Reads two hex digits per channel; fewer than six digits makes Substring throw, and
		/// non-hex digits make byte.Parse throw.
		/// </summary>
		public static Color FromHex(string hex){
			hex = hex.Replace ("0x", string.Empty);
			hex = hex.Replace ("#", string.Empty);
			byte a = 255;
			byte r = byte.Parse (hex.Substring (0, 2), System.Globalization.NumberStyles.HexNumber);
			byte g = byte.Parse (hex.Substring (2, 2), System.Globalization.NumberStyles.HexNumber);
			byte b = byte.Parse (hex.Substring (4, 2), System.Globalization.NumberStyles.HexNumber);
			// Only an eight-digit string carries alpha; any other length keeps alpha at 255.
			if(hex.Length == 8) {
				a = byte.Parse (hex.Substring (6, 2), System.Globalization.NumberStyles.HexNumber);
			}
			return new Color32(r, g, b, a);
		}

		public static string ToHex(this Color color) {
			return ColorUtility.ToHtmlStringRGBA(color);
		}

		/// <summary>
		/// Packs RGB as 0xRRGGBB and drops alpha, the inverse of FromRGB for opaque colors.
		/// </summary>
		public static int ToInt(this Color32 color){
			return color.r * 65536 + color.g * 256 + color.b;
		}
	}
}
