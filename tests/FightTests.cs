using MegaCrit.Sts2.Core.Bindings.MegaSpine;
using MegaCrit.Sts2.Core.Combat;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Ascension;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Helpers;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Nodes.Combat;
using SnakeMod.SnakeModCode.Encounters;

namespace SnakeMod.Tests;

[Collection("mod")]
public sealed class FightTests
{
    /// <summary>
    /// Damage is the HP the player lost that turn, Gained the change in the player's powers as "Id
    /// amount" pairs, and Clip the monster's animation after the move.
    /// </summary>
    private sealed record Turn(string Move, int Damage, string Gained, string? Clip);

    // A fight as the game starts it: the run's level, a player, then the encounter's monster.
    internal static async Task<(CombatState Combat, Creature Player, Creature Monster)> Fight<T>(
        AscensionLevel level, int seed = 1) where T : EncounterModel, new()
    {
        // The level must be set before AddEncounter, because the HP ranges checked in
        // AscensionRaisesHpAndDamage differ by level.
        AscensionHelper.Level = level;
        var combat = new CombatState(seed);
        // This much HP keeps the player alive for every turn played, so attacks always have a
        // living target.
        var player = combat.AddPlayer(100000);
        await combat.AddEncounter(ModelDb.Encounter<T>());
        // Index 1 is the monster because the player was added first.
        return (combat, player, combat.Creatures[1]);
    }

    // Plays enemy turns: each move with the HP the player lost, the powers it gained and the monster's clip.
    private static async Task<List<Turn>> Turns((CombatState Combat, Creature Player, Creature Monster) fight, int count)
    {
        var turns = new List<Turn>();
        for (var i = 0; i < count; i++)
        {
            // The id is read before the turn because PerformNextMove replaces NextMove with the
            // following move.
            var move = fight.Monster.Monster!.MoveStateMachine!.NextMove.Id;
            var (hp, before) = (fight.Player.CurrentHp, fight.Player.Powers.ToDictionary(p => p.Id, p => p.Amount));
            await fight.Combat.EnemyTurn();
            // Amounts are compared per power id against the snapshot. Frail going from 2 to 4
            // records "FrailPower 2", and an unchanged power is dropped.
            var gained = fight.Player.Powers.Select(p => (p.Id, Amount: p.Amount - before.GetValueOrDefault(p.Id)))
                .Where(p => p.Amount != 0).Select(p => $"{p.Id} {p.Amount}");
            // HP lost is the HP before minus the HP after. The clip is simply the last animation
            // played, since nothing resets it.
            turns.Add(new(move, hp - fight.Player.CurrentHp, string.Join(", ", gained), fight.Monster.Sprite!.CurrentAnimation));
        }
        return turns;
    }

    private static void AssertTurns(List<Turn> turns, Dictionary<string, (int, string, string)> expected)
    {
        // The set of move ids must match exactly: every expected move shows up at least once in
        // the turns and no other move does.
        Assert.Equal(expected.Keys.Order(), turns.Select(t => t.Move).Distinct().Order());
        Assert.All(turns, t => Assert.Equal(expected[t.Move], (t.Damage, t.Gained, t.Clip)));
    }

    [Fact]
    public async Task SnakeHuaStartsMalleableAndBitesOrSpores()
    {
        var fight = await Fight<SnakeHuaEncounter>(AscensionLevel.None);
        Assert.InRange(fight.Monster.CurrentHp, 75, 79);
        Assert.Equal("MalleablePower 3", string.Join(", ", fight.Monster.Powers.Select(p => $"{p.Id} {p.Amount}")));
        AssertTurns(await Turns(fight, 12), new()
        {
            ["BITE_MOVE"] = (21, "", "Attack"),
            ["ENFEEBLING_SPORES_MOVE"] = (0, "FrailPower 2, WeakPower 2", "attack2"),
        });
    }

    [Fact]
    public async Task SneckoOpensWithGlareThenBitesOrWhips()
    {
        var fight = await Fight<SneckoEncounter>(AscensionLevel.None);
        Assert.InRange(fight.Monster.CurrentHp, 114, 120);
        var turns = await Turns(fight, 12);
        Assert.Equal("PERPLEXING_GLARE_MOVE", turns[0].Move);
        AssertTurns(turns, new()
        {
            ["PERPLEXING_GLARE_MOVE"] = (0, "ConfusedPower 1", "attack"),
            ["BITE_MOVE"] = (15, "", "Attack4"),
            ["TAIL_WHIP_MOVE"] = (8, "VulnerablePower 2", "Attack2"),
        });
    }

    [Theory]
    [InlineData(AscensionLevel.None, 75, 79, 7, 114, 120, 15, 8, "VulnerablePower 2")]
    [InlineData(AscensionLevel.ToughEnemies, 78, 82, 7, 120, 125, 15, 8, "VulnerablePower 2")]
    [InlineData(AscensionLevel.DeadlyEnemies, 78, 82, 8, 120, 125, 18, 10, "VulnerablePower 2, WeakPower 2")]
    public async Task AscensionRaisesHpAndDamage(AscensionLevel level, int huaMin, int huaMax, int huaBiteHit,
        int sneckoMin, int sneckoMax, int sneckoBite, int tailWhip, string tailWhipPowers)
    {
        var huaHp = new SortedSet<int>();
        var sneckoHp = new SortedSet<int>();
        // A hundred seeds are meant to hit every value in the range. Comparing the sorted set with
        // Enumerable.Range demands that each HP from min to max occurs and none outside, so None
        // needs all of 75 to 79.
        for (var seed = 0; seed < 100; seed++)
        {
            huaHp.Add((await Fight<SnakeHuaEncounter>(level, seed)).Monster.MaxHp);
            sneckoHp.Add((await Fight<SneckoEncounter>(level, seed)).Monster.MaxHp);
        }
        Assert.Equal(Enumerable.Range(huaMin, huaMax - huaMin + 1), huaHp);
        Assert.Equal(Enumerable.Range(sneckoMin, sneckoMax - sneckoMin + 1), sneckoHp);

        foreach (var turn in await Turns(await Fight<SnakeHuaEncounter>(level), 12))
            Assert.Equal(turn.Move.StartsWith("BITE") ? 3 * huaBiteHit : 0, turn.Damage);
        // Skip(1) drops the opening Perplexing Glare, leaving only Bite and Tail Whip to check.
        foreach (var turn in (await Turns(await Fight<SneckoEncounter>(level), 12)).Skip(1))
            Assert.Equal(turn.Move == "BITE_MOVE" ? (sneckoBite, "") : (tailWhip, tailWhipPowers), (turn.Damage, turn.Gained));
    }

    [Fact]
    public async Task RandomBranchesKeepTheirRepeatLimits()
    {
        // Each fight becomes a string of the first letters of its move ids (B, E, P, T), with "|"
        // between seeds so a repeat can't run across two fights.
        var (hua, snecko) = ("", "");
        for (var seed = 0; seed < 20; seed++)
        {
            hua += string.Concat((await Turns(await Fight<SnakeHuaEncounter>(AscensionLevel.None, seed), 30)).Select(t => t.Move[0])) + "|";
            snecko += string.Concat((await Turns(await Fight<SneckoEncounter>(AscensionLevel.None, seed), 30)).Select(t => t.Move[0])) + "|";
        }
        // "EE" missing means Spores never comes twice in a row. "BBB" missing means Bite comes at
        // most twice in a row, for either monster.
        Assert.DoesNotContain("EE", hua);
        Assert.DoesNotContain("BBB", hua + snecko);
        Assert.Contains("E", hua);
        Assert.Contains("B", hua);
        // Perplexing Glare first, then only Tail Whip and Bite.
        Assert.Matches(@"^(P[TB]{29}\|){20}$", snecko);
    }

    [Fact]
    public async Task DeadlySnakeHuaLoopsBiteBiteSporesAfterItsFirstSpores()
    {
        string[] loop = ["BITE_DEADLY_1_MOVE", "BITE_DEADLY_2_MOVE", "ENFEEBLING_SPORES_DEADLY_MOVE"];
        for (var seed = 0; seed < 10; seed++)
        {
            var moves = (await Turns(await Fight<SnakeHuaEncounter>(AscensionLevel.DeadlyEnemies, seed), 20)).Select(t => t.Move).ToList();
            // Everything before the first normal Spores must be a plain Bite. After it, the moves
            // must follow the deadly loop from its start, so B, B, Spores, D1, D2, DS, D1 passes
            // with first = 2.
            var first = moves.IndexOf("ENFEEBLING_SPORES_MOVE");
            Assert.All(moves.Take(first), move => Assert.Equal("BITE_MOVE", move));
            Assert.Equal(moves.Skip(first + 1), Enumerable.Range(0, moves.Count - first - 1).Select(i => loop[i % 3]));
        }
    }

    [Fact]
    public async Task TriggersPlayTheirClips()
    {
        var hua = (await Fight<SnakeHuaEncounter>(AscensionLevel.None)).Monster;
        var snecko = (await Fight<SneckoEncounter>(AscensionLevel.None)).Monster;
        // TriggerAnim sets the trigger on the monster's animator, and the clip it maps to becomes
        // the sprite's current animation. On the Hua, "Bite" and "Attack" give the same clip.
        foreach (var (monster, trigger, clip) in new[]
        {
            (hua, "Bite", "Attack"), (hua, "Attack", "Attack"), (hua, "WeakSpore", "attack2"),
            (snecko, "Cast", "attack"), (snecko, "Attack2", "Attack2"), (snecko, "Attack", "Attack4"), (snecko, "Attack4", "Attack4"),
        })
        {
            await CreatureCmd.TriggerAnim(monster, trigger, 0f);
            Assert.Equal(clip, monster.Sprite!.CurrentAnimation);
        }
    }

    /// <summary>
    /// Each entry prints as its state id, or else its name key, or else its animation name.
    /// </summary>
    private static string Bestiary(Creature monster, params string[] animations) => string.Join(" | ",
        monster.Monster!.GenerateBestiaryMoveList(new NCreatureVisuals(new MegaSprite(animations)))
            .Select(m => m.StateId ?? m.Name?.Key ?? m.Animation));

    [Fact]
    public async Task BestiaryListsMovesHurtAndDeath()
    {
        var hua = (await Fight<SnakeHuaEncounter>(AscensionLevel.None)).Monster;
        var snecko = (await Fight<SneckoEncounter>(AscensionLevel.None)).Monster;
        Assert.Equal("SnakeHua.moves.ENFEEBLING_SPORES.title | BITE_MOVE | ACTION_NAME.hurt | die", Bestiary(hua, "die"));
        Assert.Equal("PERPLEXING_GLARE_MOVE | TAIL_WHIP_MOVE | BITE_MOVE | ACTION_NAME.hurt | die", Bestiary(snecko, "die"));

        // The first entry is Spores. Running its action with null visuals still plays "attack2" on
        // the fought monster's sprite.
        await hua.Monster!.GenerateBestiaryMoveList(new NCreatureVisuals(null))[0].Action!();
        Assert.Equal("attack2", hua.Sprite!.CurrentAnimation);
    }

    [Fact]
    public async Task BestiaryShowsDieOnlyWithTheAnimationAndHidesDeadlyIds()
    {
        var hua = (await Fight<SnakeHuaEncounter>(AscensionLevel.DeadlyEnemies)).Monster;
        // The sprite here has no animations, and the list ends at the hurt entry with no die
        // entry. At this level the move ids listed are still the plain ones, not the deadly ones.
        Assert.Equal("SnakeHua.moves.ENFEEBLING_SPORES.title | BITE_MOVE | ACTION_NAME.hurt", Bestiary(hua));
    }
}
