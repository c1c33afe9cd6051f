/*
 * Checks that loading the mod adds the expected encounters to the Hive act's pool, and that the
 * log window stays closed after both openers run. One collection fixture loads the mod for every
 * class tagged "mod", and parallel tests are turned off.
 */
using System.Reflection;
using BaseLib.BaseLibScenes;
using BaseLib.Commands;
using MegaCrit.Sts2.Core.Models.Acts;
using MegaCrit.Sts2.Core.Models.Encounters;
using SnakeMod.SnakeModCode;
using SnakeMod.SnakeModCode.Encounters;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SnakeMod.Tests;

// Loads the mod once per run, as the game does, after its dependency BaseLib: Harmony patches applied twice would stack.
public sealed class LoadedMod
{
    public LoadedMod()
    {
        Assembly.Load("BaseLib");
        MainFile.Initialize();
    }
}

[CollectionDefinition("mod")]
public sealed class ModCollection : ICollectionFixture<LoadedMod>;

[Collection("mod")]
public sealed class LoadTests
{
    [Fact]
    public void LoadingAddsBothEncountersToHiveAndKeepsTheLogWindowShut()
    {
        var pool = new Hive().GenerateAllEncounters().Select(e => e.GetType());
        // Sequence equality also checks order, so the pool must hold exactly these three types in
        // this order.
        Assert.Equal([typeof(HiveDroneEncounter), typeof(SnakeHuaEncounter), typeof(SneckoEncounter)], pool);

        NLogWindow.OpenOnErr();
        OpenLogWindow.OpenWindow();
        Assert.False(NLogWindow.IsOpen);
    }
}
