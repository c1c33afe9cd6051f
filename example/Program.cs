// Plays the game's part: loads the mod, fights its encounters in the stand-in combat, lists its bestiary.
using System.Reflection;
using BaseLib.BaseLibScenes;
using BaseLib.Commands;
using MegaCrit.Sts2.Core.Bindings.MegaSpine;
using MegaCrit.Sts2.Core.Combat;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Ascension;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.Helpers;
using MegaCrit.Sts2.Core.Modding;
using MegaCrit.Sts2.Core.Models.Acts;
using MegaCrit.Sts2.Core.Nodes.Combat;
using MegaCrit.Sts2.Core.ValueProps;

// Every argument must parse as an int and at least three are needed: ascension, seed and rounds.
// Each further number is one hit the player deals to every living enemy each round, so "0 1 3 5 5"
// hits each monster twice for 5 in each of three rounds.
if (args.Length < 3 || !args.All(arg => int.TryParse(arg, out _)))
{
    Console.Error.WriteLine("usage: dotnet run --project example -- <ascension> <seed> <rounds> [damage...]");
    return 1;
}
var numbers = args.Select(int.Parse).ToArray();
// The int is cast without a range check. The enum names 0 to 2, but HasAscension compares with >=,
// so an unnamed level such as 5 still counts as every named level.
AscensionHelper.Level = (AscensionLevel)numbers[0];

// The game's loader: BaseLib first, then the mod's [ModInitializer] method.
Assembly.Load("BaseLib");
// The loop invokes each [ModInitializer] method as a static method with no arguments. The ! means
// a type naming a method that does not exist fails with a NullReferenceException.
var mod = Assembly.Load("SnakeMod");
foreach (var type in mod.GetTypes())
{
    if (type.GetCustomAttribute<ModInitializerAttribute>() is { } initializer)
        type.GetMethod(initializer.InitializerMethod, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static)!.Invoke(null, null);
}

// The act is built only after the initializers have run, so whatever they changed about Hive shows
// in this list.
var pool = new Hive().GenerateAllEncounters().ToList();
Console.WriteLine($"Hive encounters: {string.Join(", ", pool.Select(e => e.Id))}");
// The encounter list keeps only types defined in the mod's assembly, so Hive's own
// HiveDroneEncounter is listed but never fought.
var modEncounters = pool.Where(e => e.GetType().Assembly == mod).ToList();
foreach (var encounter in modEncounters)
{
    Console.WriteLine($"\n== {encounter.Id}");
    // Each encounter gets a fresh combat with the same seed, so its HP rolls and random move picks
    // repeat from run to run.
    var combat = new CombatState(numbers[1]);
    var player = combat.AddPlayer(80);
    await combat.AddEncounter(encounter);
    Show("added to the room");
    for (var round = 1; round <= numbers[2] && player.IsAlive; round++)
    {
        foreach (var monster in combat.Creatures.Where(c => c.Monster != null))
        {
            // NextMove is the move picked when the monster was added or after its last move, so it
            // is printed before the turn plays it. Dead monsters are still listed here.
            var move = monster.Monster!.MoveStateMachine!.NextMove;
            Console.WriteLine($"round {round}: {monster.Name} intends {move.Id} {string.Join(", ", move.Intents)}");
        }
        await combat.StartTurn(CombatSide.Player);
        Show("player turn starts");
        // This is a snapshot of enemies alive at the start of the player's hits. A monster brought
        // to 0 by one hit still takes the rest of that round's hits, with HP clamped at 0.
        foreach (var monster in combat.Creatures.Where(c => c.Side == CombatSide.Enemy && c.IsAlive).ToList())
        {
            foreach (var damage in numbers.Skip(3))
            {
                await CreatureCmd.Damage(new ThrowingPlayerChoiceContext(), monster, damage, ValueProp.Move, player, null);
                Show($"player hits {monster.Name} for {damage}");
            }
        }
        // Enemy block is cleared here, not at the player's turn, so block a monster gained on its
        // last move still soaks the player's hits.
        await combat.StartTurn(CombatSide.Enemy);
        Show("enemy turn starts");
        await combat.EnemyTurn();
        Show("enemy turn");
    }

    void Show(string step)
    {
        Console.WriteLine($"  after {step}:");
        foreach (var c in combat.Creatures)
        {
            var powers = string.Join(", ", c.Powers.Select(p => $"{p.Id} {p.Amount}"));
            Console.WriteLine($"    {c.Name}: HP {c.CurrentHp}/{c.MaxHp}, block {c.Block}, powers [{powers}], clip {c.Sprite?.CurrentAnimation ?? "-"}");
        }
    }
}

// Each possible monster's bestiary is built twice, for a skeleton without and with a "die"
// animation, to show whether the list changes with the skeleton.
foreach (var monster in modEncounters.SelectMany(e => e.AllPossibleMonsters))
{
    foreach (var skeleton in new[] { new MegaSprite(), new MegaSprite("die") })
    {
        var entries = monster.GenerateBestiaryMoveList(new NCreatureVisuals(skeleton))
            .Select(m => m.Name?.Key ?? m.Animation);
        Console.WriteLine($"\n{monster.Id} bestiary (skeleton has die: {skeleton.GetSkeleton().GetData().HasAnimation("die")}): {string.Join(" | ", entries)}");
    }
}

NLogWindow.OpenOnErr();
OpenLogWindow.OpenWindow();
Console.WriteLine($"\nlog window opened: {NLogWindow.IsOpen}");
return 0;
