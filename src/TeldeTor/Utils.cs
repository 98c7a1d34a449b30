/*
 * Returns the device's unique identifier, or null when Unity reports it as "n/a".
 */
using UnityEngine;

namespace TeldeTor{
	public class Utils{

		public static string GetUniqId(){
			string deviceUniqueIdentifier = SystemInfo.deviceUniqueIdentifier;
			return SystemInfo.deviceUniqueIdentifier != "n/a" ? deviceUniqueIdentifier : null;
		}

	}
}
