/*
 * Sets up the mod on load: one Harmony instance is created under the mod id, this assembly's Godot
 * script classes are registered, then the encounter patch and the log-window hotfix are applied.
 */
using System;
using Godot;
using Godot.Bridge;
using HarmonyLib;
using MegaCrit.Sts2.Core.Logging;
using MegaCrit.Sts2.Core.Modding;
using SnakeMod.SnakeModCode.Patches;

namespace SnakeMod.SnakeModCode;

[ModInitializer("Initialize")]
[ScriptPath("res://SnakeModCode/MainFile.cs")]
public partial class MainFile : Node
{
	public const string ModId = "snake_mod";
	public const string ResPath = $"res://{ModId}";

	public static Logger Logger { get; } = new(ModId);

	public static void Initialize()
	{
		var harmony = new Harmony(ModId);
		ScriptManagerBridge.LookupScriptsInAssembly(System.Reflection.Assembly.GetExecutingAssembly());
		ApplyPatch(harmony, typeof(SnakeHuaAct2EncounterPatch));
		BaseLibLogWindowCrashHotfix.Apply(harmony);
	}

	/// <summary>
	/// Any exception from patching is reported with GD.PushError, so a failing patch is left out
	/// and initialization still continues. The hotfix call above is not wrapped this way.
	/// </summary>
	private static void ApplyPatch(Harmony harmony, Type patchType)
	{
		try
		{
			harmony.CreateClassProcessor(patchType).Patch();
		}
		catch (Exception ex)
		{
			GD.PushError($"[{ModId}] Failed to apply patch {patchType.FullName}: {ex}");
		}
	}
}
