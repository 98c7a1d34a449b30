/*
 * Quality tiers from Common to Legendary; Count is 5.
 */
using UnityEngine;

public enum GeneralQuality
{
	Common,
	Magic,
	Rare,
	Epic,
	Legendary,
	Count
}
