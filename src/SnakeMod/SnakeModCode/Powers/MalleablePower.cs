/*
 * A counter buff that makes its owner gain block whenever it takes unblocked damage from a powered
 * attack. The stacks grow by one after each such hit. Before a side's turn in which the owner
 * takes part, the stacks reset to BaseBlock.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BaseLib.Abstracts;
using BaseLib.Utils;
using BaseLib.Utils.Attributes;
using MegaCrit.Sts2.Core.Combat;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Entities.Powers;
using MegaCrit.Sts2.Core.GameActions;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.ValueProps;

namespace SnakeMod.SnakeModCode.Powers;

[CustomID("SNAKE_MOD-MALLEABLE_POWER")]
public sealed class MalleablePower : CustomPowerModel
{
	internal const decimal BaseBlock = 3m;
	public override PowerType Type => PowerType.Buff;

	public override PowerStackType StackType => PowerStackType.Counter;

	public override string? CustomPackedIconPath => $"{MainFile.ResPath}/powers/malleable.png";
	public override string? CustomBigIconPath => $"{MainFile.ResPath}/powers/malleable.png";

	protected override IEnumerable<IHoverTip> ExtraHoverTips =>
	[
		HoverTipFactory.Static(StaticHoverTip.Block),
	];

	public override async Task BeforeSideTurnStart(
		PlayerChoiceContext choiceContext,
		CombatSide side,
		IReadOnlyList<Creature> participants,
		ICombatState combatState)
	{
		if (!participants.Contains(Owner) || Amount == BaseBlock)
			return;

		// The stacks reset by adding the difference: at 5 stacks this adds 3 - 5 = -2, giving 3.
		// At exactly 3, the check above returns early.
		await PowerCmd.ModifyAmount(choiceContext, this, BaseBlock - Amount, Owner, null);
	}

	public override async Task AfterDamageReceived(
		PlayerChoiceContext choiceContext,
		Creature target,
		DamageResult result,
		ValueProp props,
		Creature? dealer,
		CardModel? cardSource)
	{
		// Block is gained at the current Amount before the increment, so three qualifying hits in
		// one turn grant 3, 4 and 5 block. Fully blocked hits and non-attack damage change
		// nothing.
		if (target != Owner || !props.IsPoweredAttack() || result.UnblockedDamage <= 0)
			return;

		Flash();
		await CreatureCmd.GainBlock(Owner, Amount, ValueProp.Move, null);
		await PowerCmd.ModifyAmount(choiceContext, this, 1m, Owner, null);
	}
}
