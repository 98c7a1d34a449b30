/*
 * A component that only holds a serialized list of sprites for other code to look up.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TeldeTor{
	public class IconsList : MonoBehaviour {
		public List<Sprite> m_AllIcons;
	}
}
