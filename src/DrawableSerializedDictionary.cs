/*
 * Declares an empty abstract class with no members.
 */
using UnityEngine;

public abstract class DrawableSerializedDictionary
{
}
