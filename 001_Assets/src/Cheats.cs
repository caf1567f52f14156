/*
 * Compares a typed code with fixed phrases, most of them also requiring a particular
 * MenuObjectSettings.fun value; the matched branches run no statements.
 */
using UnityEngine;

public static class Cheats
{
	public static void TryCode(string code)
	{
		if (code == "I WANT IT ALL I WANT IT ALL I WANT IT ALL AND I WANT IT NOW" && MenuObjectSettings.fun == FunTypes.lazy)
		{
		}
		if (code == "I AM IMMORTAL" && MenuObjectSettings.fun == FunTypes.maximum)
		{
		}
		if (code == "THE SEVEN SEAS OF RHYE" && MenuObjectSettings.fun == FunTypes.rankedDiamond1)
		{
		}
		if (code == "YOU DONT FOOL ME" && MenuObjectSettings.fun == FunTypes.dizzying)
		{
		}
		if (code == "IM GOING SLIGHTLY MAD" && MenuObjectSettings.fun == FunTypes.nonEuclidean)
		{
		}
		if (code == "ANOTHER ONE BITES THE DUST")
		{
		}
	}
}
