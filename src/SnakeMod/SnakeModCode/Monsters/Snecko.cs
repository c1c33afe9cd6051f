/*
 * Defines the Snecko monster: its HP range, damage and debuff amounts depend on the ToughEnemies
 * and DeadlyEnemies ascension levels. It also sets placeholder visuals and sounds and an animator
 * whose one-shot clips fall back to idle. Its move state machine always opens with Perplexing
 * Glare. Every move then hands control to one shared random branch, which picks Bite or Tail Whip.
 * The move methods trigger the animations registered in SetupCustomAnimationStates by name, so
 * renaming a trigger there breaks the matching move.
 */
using BaseLib.Utils;
using Godot;
using MegaCrit.Sts2.Core.Animation;
using MegaCrit.Sts2.Core.Bindings.MegaSpine;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Ascension;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Helpers;
using MegaCrit.Sts2.Core.Localization;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Powers;
using MegaCrit.Sts2.Core.MonsterMoves;
using MegaCrit.Sts2.Core.MonsterMoves.Intents;
using MegaCrit.Sts2.Core.MonsterMoves.MonsterMoveStateMachine;
using MegaCrit.Sts2.Core.Nodes.Combat;
using BaseLib.Abstracts;
using BaseLib.Utils.Attributes;

namespace SnakeMod.SnakeModCode.Monsters;

[CustomID("SNAKE_MOD-SNECKO")]
public sealed class Snecko : CustomMonsterModel
{
    private const string PerplexingGlareMoveId = "PERPLEXING_GLARE_MOVE";
    private const string TailWhipMoveId = "TAIL_WHIP_MOVE";
    private const string BiteMoveId = "BITE_MOVE";

    private const string PlaceholderVisualsPath = "res://snake_mod/creature_visuals/snecko.tscn";
    private const string PlaceholderAttackSfx = "event:/sfx/enemy/enemy_attacks/test_subject/test_subject_bite";
    private const string PlaceholderDeathSfx = "event:/sfx/enemy/enemy_attacks/mite/mite_die";
    private const string PlaceholderHurtSfx = "event:/sfx/enemy/enemy_attacks/magi_knight/magi_knight_hurt";

    /// <summary>
    /// Both bounds switch together on ToughEnemies, giving either 120–125 or 114–120, so the
    /// minimum stays at or below the maximum in both cases.
    /// </summary>
    public override int MinInitialHp => AscensionHelper.GetValueIfAscension(
        AscensionLevel.ToughEnemies,
        120,
        114);

    public override int MaxInitialHp => AscensionHelper.GetValueIfAscension(
        AscensionLevel.ToughEnemies,
        125,
        120);

    public override string CustomVisualPath => PlaceholderVisualsPath;

    public override string CustomAttackSfx => PlaceholderAttackSfx;

    public override string CustomDeathSfx => PlaceholderDeathSfx;

    public override string HurtSfx => PlaceholderHurtSfx;

    /// <summary>
    /// Idle is the start state. Hit and the attack clips return to idle through NextState, while
    /// death stays on its clip. The "Attack" and "Attack4" triggers map to the same state, and
    /// "Cast" plays the clip named "attack", which Perplexing Glare uses.
    /// </summary>
    public override CreatureAnimator? SetupCustomAnimationStates(MegaSprite controller)
    {
        var idleState = new AnimState("idle_loop", isLooping: true);
        var deathState = new AnimState("die", isLooping: false);

        var hitState = new AnimState("Hit", isLooping: false)
        {
            NextState = idleState
        };
        var attackState = new AnimState("Attack4", isLooping: false)
        {
            NextState = idleState
        };
        var castState = new AnimState("attack", isLooping: false)
        {
            NextState = idleState
        };
        var attack2State = new AnimState("Attack2", isLooping: false)
        {
            NextState = idleState
        };

        var animator = new CreatureAnimator(idleState, controller);
        animator.AddAnyState("Idle", idleState);
        animator.AddAnyState("Dead", deathState);
        animator.AddAnyState("Hit", hitState);
        animator.AddAnyState("Attack", attackState);
        animator.AddAnyState("Cast", castState);
        animator.AddAnyState("Attack2", attack2State);
        animator.AddAnyState("Attack4", attackState);
        return animator;
    }

    /// <summary>
    /// DeadlyEnemies chooses 10 or 8 for Tail Whip and 18 or 15 for Bite. These values feed both
    /// the displayed intents and the actual attacks.
    /// </summary>
    private int TailWhipDamage => AscensionHelper.GetValueIfAscension(
        AscensionLevel.DeadlyEnemies, 10, 8);
    private int BiteDamage => AscensionHelper.GetValueIfAscension(
        AscensionLevel.DeadlyEnemies, 18, 15);

    private decimal TailWhipVulnerable => 2m;
    /// <summary>
    /// Weak is 2 only under DeadlyEnemies and 0 otherwise. TailWhipMove checks this value and skips
    /// the Weak application when it is 0.
    /// </summary>
    private decimal TailWhipWeak => AscensionHelper.HasAscension(AscensionLevel.DeadlyEnemies) ? 2m : 0m;

    protected override MonsterMoveStateMachine GenerateMoveStateMachine()
    {
        var states = new List<MonsterState>();

        var perplexingGlare = new MoveState(
            PerplexingGlareMoveId,
            PerplexingGlareMove,
            new CardDebuffIntent());

        var tailWhip = new MoveState(
            TailWhipMoveId,
            TailWhipMove,
            new SingleAttackIntent(TailWhipDamage),
            new DebuffIntent(strength: false));

        var bite = new MoveState(
            BiteMoveId,
            BiteMove,
            new SingleAttackIntent(BiteDamage));

        // All three moves follow into this single branch. Perplexing Glare is not a branch option,
        // so it can occur only as the opening move.
        var randomBranch = new RandomBranchState("SNECKO_RANDOM");
        bite.FollowUpState = randomBranch;
        tailWhip.FollowUpState = randomBranch;
        perplexingGlare.FollowUpState = randomBranch;
        // 60% Bite, 40% Tail Whip (SNECKO_RANDOM)
        randomBranch.AddBranch(bite, 2, 60f);
        randomBranch.AddBranch(tailWhip, MoveRepeatType.CanRepeatForever, 40f);

        states.Add(perplexingGlare);
        states.Add(tailWhip);
        states.Add(bite);
        states.Add(randomBranch);
        // All four states must be registered. Perplexing Glare is passed as the initial state.
        return new MonsterMoveStateMachine(states, perplexingGlare);
    }

    /// <summary>
    /// Inserts a hurt entry before the last base entry; with three entries it lands at index 2.
    /// Math.Max keeps the index at 0 when the base list is empty.
    /// </summary>
    public override List<BestiaryMonsterMove> GenerateBestiaryMoveList(NCreatureVisuals creatureVisuals)
    {
        var moves = base.GenerateBestiaryMoveList(creatureVisuals);
        moves.Insert(
            index: Math.Max(0, moves.Count - 1),
            BestiaryMonsterMove.FromAction(
                new LocString("bestiary", "ACTION_NAME.hurt"),
                () => CreatureCmd.TriggerAnim(Creature, "Hit", 0.25f)));
        return moves;
    }

    /// <summary>
    /// Plays the Cast animation, then applies 1 Confused to every target.
    /// </summary>
    private async Task PerplexingGlareMove(IReadOnlyList<Creature> targets)
    {
        await CreatureCmd.TriggerAnim(Creature, "Cast", 0.4f);
        await PowerCmd.Apply<ConfusedPower>(new ThrowingPlayerChoiceContext(), targets, 1m, Creature, null);
    }

    /// <summary>
    /// Deals damage first, then applies 2 Vulnerable to the targets, then Weak only when
    /// TailWhipWeak is above zero.
    /// </summary>
    private async Task TailWhipMove(IReadOnlyList<Creature> targets)
    {
        await DamageCmd.Attack(TailWhipDamage)
            .FromMonster(this)
            .WithAttackerAnim("Attack2", 0.15f)
            .WithAttackerFx(null, AttackSfx)
            .WithHitFx("vfx/vfx_attack_slash")
            .Execute(null);
        await PowerCmd.Apply<VulnerablePower>(new ThrowingPlayerChoiceContext(), targets, TailWhipVulnerable, Creature, null);
        if (TailWhipWeak > 0m)
        {
            await PowerCmd.Apply<WeakPower>(new ThrowingPlayerChoiceContext(), targets, TailWhipWeak, Creature, null);
        }
    }

    /// <summary>
    /// Bite is a single hit using the Attack4 animation and applies no debuff.
    /// </summary>
    private async Task BiteMove(IReadOnlyList<Creature> targets)
    {
        await DamageCmd.Attack(BiteDamage)
            .FromMonster(this)
            .WithAttackerAnim("Attack4", 0.15f)
            .WithAttackerFx(null, AttackSfx)
            .WithHitFx("vfx/vfx_attack_slash")
            .Execute(null);
    }
}
