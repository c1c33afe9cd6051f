/*
 * Tests the Malleable power on the Snake Hua by dealing damage directly and reading the Hua's
 * block and stack count after each step. Each test gets its combat, player and Hua from
 * FightTests.Fight.
 */
using MegaCrit.Sts2.Core.Combat;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Ascension;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.ValueProps;
using SnakeMod.SnakeModCode.Encounters;
using SnakeMod.SnakeModCode.Powers;

namespace SnakeMod.Tests;

[Collection("mod")]
public sealed class MalleableTests
{
    private static Task Hit(Creature target, int damage, ValueProp props = ValueProp.Move) =>
        CreatureCmd.Damage(new ThrowingPlayerChoiceContext(), target, damage, props, null, null);

    /// <summary>
    /// Single throws unless the Hua holds exactly one Malleable power, so every check also asserts
    /// that.
    /// </summary>
    private static decimal Stacks(Creature hua) => hua.Powers.OfType<MalleablePower>().Single().Amount;

    [Fact]
    public async Task UnblockedHitsGiveRisingBlockUntilTheOwnersTurn()
    {
        var (combat, _, hua) = await FightTests.Fight<SnakeHuaEncounter>(AscensionLevel.None);
        await Hit(hua, 6);
        // Starting at 3 stacks, the hit grants 3 block and raises stacks to 4; the next hit grants
        // 4 block and 5 stacks.
        Assert.Equal((3, 4m), (hua.Block, Stacks(hua)));
        await Hit(hua, 6);
        Assert.Equal((4, 5m), (hua.Block, Stacks(hua)));
        await combat.StartTurn(CombatSide.Enemy);
        Assert.Equal((0, 3m), (hua.Block, Stacks(hua)));
    }

    [Fact]
    public async Task OtherTargetsBlockedHitsNonAttacksAndPlayerTurnsChangeNothing()
    {
        var (combat, player, hua) = await FightTests.Fight<SnakeHuaEncounter>(AscensionLevel.None);
        await Hit(player, 6);
        Assert.Equal((0, 3m), (hua.Block, Stacks(hua)));
        await CreatureCmd.GainBlock(hua, 10, ValueProp.Move, null);
        await Hit(hua, 6);
        // The 10 block absorbs all 6 damage, leaving 4 block and no new stack.
        Assert.Equal((4, 3m), (hua.Block, Stacks(hua)));
        await Hit(hua, 10, ValueProp.None);
        // Non-attack damage of 10 takes the 4 block and 6 HP without triggering the power.
        Assert.Equal((0, 3m), (hua.Block, Stacks(hua)));
        Assert.Equal(hua.MaxHp - 6, hua.CurrentHp);
        await Hit(hua, 6);
        await combat.StartTurn(CombatSide.Player);
        Assert.Equal(4m, Stacks(hua));
    }
}
