/*
 * Rounding, chance and small maths helpers used by battle code.
 */
using System;
using UnityEngine;

public class HelpMethods
{
	/// <summary>
	/// Adds 0.5 and truncates, so for non-negative values 2.5 gives 3.
	/// </summary>
	public static int Round(float v)
	{
		return (int)(v + 0.5f);
	}

	public static int RoundPercentage(float v)
	{
		return (int)(v * 100 + 0.5f);
	}

	public static bool CheckProbability(int chance)
	{
		return (GetRandom() < chance);
	}

	public static int GetRandom()
	{
		return (int)SunnyRandom.GetRandom(0, 100);
	}

	public static bool IsEqual(float v1, float v2)
	{
		return (Mathf.Abs(v1 - v2) < 0.001f);
	}
	public static void ChangeDamageWithKoef(ref int damage, int koef)
	{
		// koef is a percentage change; e.g. damage 200 with koef 15 becomes Round(1.15 * 200) =
		// 230.
		damage = Round((1f + koef * 0.01f) * damage);
	}
	public static float GetHeightForParabolicMove(float g, float T, float time)
	{
		// Height is zero at time 0 and at T, and peaks at g*T*T/8 when time is T/2.
		return (g / 2) * time * (T - time);
	}

	public static string GetStringWithCommas(int value)
	{
		return String.Format("{0:n0}", value);
	}

	public static bool CanAnimateCamera(float chance)
	{
		return UnityEngine.Random.value <= chance;
	}
}
