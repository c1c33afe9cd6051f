/*
 * Appends SnakeHuaEncounter and SneckoEncounter to the encounters Hive.GenerateAllEncounters
 * returns. A postfix wraps the result in a lazy Concat, so the original encounters come first.
 */
using System.Collections.Generic;
using System.Linq;
using HarmonyLib;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Acts;
using SnakeMod.SnakeModCode.Encounters;

namespace SnakeMod.SnakeModCode.Patches;

[HarmonyPatch(typeof(Hive), nameof(Hive.GenerateAllEncounters))]
public static class SnakeHuaAct2EncounterPatch
{
	[HarmonyPostfix]
	public static void Postfix(ref IEnumerable<EncounterModel> __result)
	{
		__result = __result.Concat(new []
		{
			ModelDb.Encounter<SnakeHuaEncounter>(),
			ModelDb.Encounter<SneckoEncounter>()
		});
	}
}
