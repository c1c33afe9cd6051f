/*
 * Turns two BaseLib log-window methods into no-ops by attaching Skip as a Harmony prefix. A prefix
 * that returns false stops the original method from running.
 */
using HarmonyLib;

namespace SnakeMod.SnakeModCode.Patches;

public static class BaseLibLogWindowCrashHotfix
{
	public static void Apply(Harmony harmony)
	{
		PatchPrefix(harmony, "BaseLib.BaseLibScenes.NLogWindow", "OpenOnErr", nameof(Skip));
		PatchPrefix(harmony, "BaseLib.Commands.OpenLogWindow", "OpenWindow", nameof(Skip));
	}

	private static void PatchPrefix(Harmony harmony, string typeName, string methodName, string prefixName)
	{
		// Types and methods are looked up by name at runtime, and any failed lookup quietly skips
		// that patch.
		var type = AccessTools.TypeByName(typeName);
		if (type is null)
			return;

		var method = AccessTools.Method(type, methodName);
		if (method is null)
			return;

		var prefix = AccessTools.Method(typeof(BaseLibLogWindowCrashHotfix), prefixName);
		if (prefix is null)
			return;

		harmony.Patch(method, new HarmonyMethod(prefix));
	}

	private static bool Skip()
	{
		return false;
	}
}
