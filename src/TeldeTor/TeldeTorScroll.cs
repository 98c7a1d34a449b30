/*
 * Derives from ComplexScroll without adding or overriding any member.
 */
using UnityEngine;

namespace TeldeTor
{
    public class TeldeTorScroll : ComplexScroll
    {
    }
}
