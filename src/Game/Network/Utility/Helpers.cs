/*
 * Exposes the invariant culture as a shared static field.
 */
using System.Globalization;

namespace Game.Network.Utility
{
	internal class Helpers
	{
		public static readonly CultureInfo InvariantCulture = CultureInfo.InvariantCulture;
	}
}
