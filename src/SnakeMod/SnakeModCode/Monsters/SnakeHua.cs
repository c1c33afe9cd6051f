/*
 * Defines an enemy that gains Malleable when it enters a room and picks each turn's move from a
 * state machine. GenerateMoveStateMachine wires five move states and one random branch. Every move
 * state runs either EnfeeblingSporesMove or BiteMove. The bestiary methods expose only the two
 * base moves plus the hurt and death animations. The moves and bestiary entries trigger animations
 * by the names registered in SetupCustomAnimationStates.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BaseLib.Abstracts;
using BaseLib.Utils;
using BaseLib.Utils.Attributes;
using MegaCrit.Sts2.Core.Animation;
using MegaCrit.Sts2.Core.Bindings.MegaSpine;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Ascension;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.Helpers;
using MegaCrit.Sts2.Core.Localization;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Monsters;
using MegaCrit.Sts2.Core.Models.Powers;
using MegaCrit.Sts2.Core.MonsterMoves;
using MegaCrit.Sts2.Core.MonsterMoves.Intents;
using MegaCrit.Sts2.Core.MonsterMoves.MonsterMoveStateMachine;
using MegaCrit.Sts2.Core.Nodes.Combat;
using SnakeMod.SnakeModCode.Powers;

namespace SnakeMod.SnakeModCode.Monsters;

[CustomID("SNAKE_MOD-SNAKE_HUA")]
public sealed class SnakeHua : CustomMonsterModel
{
	private const string EnfeeblingSporesMoveId = "ENFEEBLING_SPORES_MOVE";
	private const string BiteMoveId = "BITE_MOVE";
	private const string DeadlyBiteFirstMoveId = "BITE_DEADLY_1_MOVE";
	private const string DeadlyBiteSecondMoveId = "BITE_DEADLY_2_MOVE";
	private const string DeadlyEnfeeblingSporesMoveId = "ENFEEBLING_SPORES_DEADLY_MOVE";

	private const string PlaceholderVisualsPath = "res://snake_mod/creature_visuals/snake_hua.tscn";
	private const string PlaceholderAttackSfx = "event:/sfx/enemy/enemy_attacks/test_subject/test_subject_bite";
	private const string PlaceholderDeathSfx = "event:/sfx/enemy/enemy_attacks/mite/mite_die";
	private const string PlaceholderHurtSfx = "event:/sfx/enemy/enemy_attacks/magi_knight/magi_knight_hurt";

	/// <summary>
	/// Each HP bound picks one of its two values by the ToughEnemies ascension level.
	/// </summary>
	public override int MinInitialHp => AscensionHelper.GetValueIfAscension(AscensionLevel.ToughEnemies, 78, 75);
	public override int MaxInitialHp => AscensionHelper.GetValueIfAscension(AscensionLevel.ToughEnemies, 82, 79);

	public override string CustomVisualPath => PlaceholderVisualsPath;
	public override string CustomAttackSfx => PlaceholderAttackSfx;
	public override string CustomDeathSfx => PlaceholderDeathSfx;
	public override string HurtSfx => PlaceholderHurtSfx;

	public override async Task AfterAddedToRoom()
	{
		await base.AfterAddedToRoom();
		// Starts at MalleablePower.BaseBlock stacks, so the first reset before a turn is a no-op.
		await PowerCmd.Apply<MalleablePower>(
			new ThrowingPlayerChoiceContext(),
			Creature,
			MalleablePower.BaseBlock,
			Creature,
			null);
	}

	/// <summary>
	/// Bite and Attack both map to the same attack state. Hit, Attack and attack2 fall back to the
	/// idle loop when done, while die has no next state.
	/// </summary>
	public override CreatureAnimator? SetupCustomAnimationStates(MegaSprite controller)
	{
		AnimState idleState = new("Idle_loop", isLooping: true);
		AnimState deathState = new("die");
		AnimState hitState = new("Hit") { NextState = idleState };
		AnimState attackState = new("Attack") { NextState = idleState };
		AnimState specialAttackState = new("attack2") { NextState = idleState };

		CreatureAnimator animator = new(idleState, controller);
		animator.AddAnyState("Idle", idleState);
		animator.AddAnyState("Dead", deathState);
		animator.AddAnyState("Hit", hitState);
		animator.AddAnyState("Attack", attackState);
		animator.AddAnyState("Bite", attackState);
		animator.AddAnyState("WeakSpore", specialAttackState);
		return animator;
	}

	/// <summary>
	/// Damage per hit depends on the DeadlyEnemies ascension level. A bite lands BiteHitCount
	/// separate hits of it, so 7 per hit is 3 × 7 = 21 before block or modifiers.
	/// </summary>
	private int BiteDamage => AscensionHelper.GetValueIfAscension(AscensionLevel.DeadlyEnemies, 8, 7);
	private int BiteHitCount => 3;
	private decimal EnfeeblingSporesFrail => 2m;
	private decimal EnfeeblingSporesWeak => 2m;

	protected override MonsterMoveStateMachine GenerateMoveStateMachine()
	{
		List<MonsterState> states = [];
		MoveState enfeeblingSpores = new(
			EnfeeblingSporesMoveId,
			EnfeeblingSporesMove,
			new DebuffIntent());
		MoveState bite = new(
			BiteMoveId,
			BiteMove,
			new MultiAttackIntent(BiteDamage, BiteHitCount));
		MoveState deadlyBite1 = new(
			DeadlyBiteFirstMoveId,
			BiteMove,
			new MultiAttackIntent(BiteDamage, BiteHitCount));
		MoveState deadlyBite2 = new(
			DeadlyBiteSecondMoveId,
			BiteMove,
			new MultiAttackIntent(BiteDamage, BiteHitCount));
		MoveState deadlyEnfeeblingSpores = new(
			DeadlyEnfeeblingSporesMoveId,
			EnfeeblingSporesMove,
			new DebuffIntent());
		RandomBranchState branch = new("SNAKE_HUA_RANDOM");

		// With DeadlyEnemies ascension, the first spores move leaves the random branch for good
		// and enters the fixed loop Bite, Bite, Spores, Bite, built from the deadly states.
		// Otherwise spores goes back to the branch.
		enfeeblingSpores.FollowUpState = AscensionHelper.HasAscension(AscensionLevel.DeadlyEnemies)
			? deadlyBite1
			: branch;
		bite.FollowUpState = branch;
		deadlyBite1.FollowUpState = deadlyBite2;
		deadlyBite2.FollowUpState = deadlyEnfeeblingSpores;
		deadlyEnfeeblingSpores.FollowUpState = deadlyBite1;

		// Bite is weighted 65 and spores 35. Spores passes MoveRepeatType.CannotRepeat in the slot
		// where bite passes 2.
		branch.AddBranch(bite, 2, 65f);
		branch.AddBranch(enfeeblingSpores, MoveRepeatType.CannotRepeat, 35f);

		states.Add(enfeeblingSpores);
		states.Add(bite);
		states.Add(deadlyBite1);
		states.Add(deadlyBite2);
		states.Add(deadlyEnfeeblingSpores);
		states.Add(branch);

		// The branch is the starting state, so the first move is a weighted pick between bite and
		// spores.
		return new MonsterMoveStateMachine(states, branch);
	}

	public override List<BestiaryMonsterMove> GenerateBestiaryMoveList(NCreatureVisuals creatureVisuals)
	{
		List<BestiaryMonsterMove> list =
		[
			BestiaryMonsterMove.FromAction(
				GetBestiaryMoveName("ENFEEBLING_SPORES"),
				() => CreatureCmd.TriggerAnim(Creature, "WeakSpore", 0.4f)),
			BestiaryMonsterMove.FromState(GetBestiaryMoveName("BITE"), BiteMoveId),
			BestiaryMonsterMove.FromAction(
				new LocString("bestiary", "ACTION_NAME.hurt"),
				() => CreatureCmd.TriggerAnim(Creature, "Hit", 0.25f)),
		];

		// The death entry is added only when the visuals have a Spine skeleton whose data has a
		// die animation. A null anywhere in the chain skips it.
		if (creatureVisuals?.SpineBody?.GetSkeleton()?.GetData() is { } data && data.HasAnimation("die"))
		{
			list.Add(BestiaryMonsterMove.FromAnim("die", DeathSfx).StopOtherSfx());
		}

		return list;
	}

	/// <summary>
	/// The three deadly states reuse the base moves, so hiding them keeps each move listed once.
	/// </summary>
	protected override bool ShouldShowMoveInBestiary(string moveStateId)
	{
		return moveStateId switch
		{
			EnfeeblingSporesMoveId => true,
			BiteMoveId => true,
			_ => false
		};
	}

	/// <summary>
	/// Shared by both spores states. It plays WeakSpore, then applies 2 Frail and then 2 Weak to
	/// all targets.
	/// </summary>
	private async Task EnfeeblingSporesMove(IReadOnlyList<Creature> targets)
	{
		await CreatureCmd.TriggerAnim(Creature, "WeakSpore", 0.4f);
		await PowerCmd.Apply<FrailPower>(
			new ThrowingPlayerChoiceContext(),
			targets,
			EnfeeblingSporesFrail,
			Creature,
			null);
		await PowerCmd.Apply<WeakPower>(
			new ThrowingPlayerChoiceContext(),
			targets,
			EnfeeblingSporesWeak,
			Creature,
			null);
	}

	/// <summary>
	/// Shared by all three bite states. OnlyPlayAnimOnce plays the Attack animation once across all
	/// BiteHitCount hits.
	/// </summary>
	private async Task BiteMove(IReadOnlyList<Creature> targets)
	{
		await DamageCmd.Attack(BiteDamage)
			.WithHitCount(BiteHitCount)
			.FromMonster(this)
			.OnlyPlayAnimOnce()
			.WithAttackerAnim("Attack", 0.15f)
			.WithAttackerFx(null, AttackSfx)
			.WithHitFx("vfx/vfx_attack_slash")
			.Execute(null);
	}
}
