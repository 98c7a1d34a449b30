/*
 * Adds nothing to Billboard, so it behaves exactly like one.
 */
using UnityEngine;

public class BillboardParentUp : Billboard
{
}
