/*
 * Holds the text widgets for an account's header, level, gem count and last update.
 */
using UnityEngine;
using UnityEngine.UI;
using TeldeTor;

namespace FENNOVO
{
	public class GUIAccountInfo : MonoBehaviour 
	{
		public CommonText m_Header;
		public CommonText m_Level;
		public CommonText m_Gems;

		public CommonText m_LastUpdateText;
	}
}
