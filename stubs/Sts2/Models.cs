// Stand-in for the game's assembly (sts2): the models the mod builds on, their registry and the act it patches.
using System.Runtime.CompilerServices;
using MegaCrit.Sts2.Core.Animation;
using MegaCrit.Sts2.Core.Bindings.MegaSpine;
using MegaCrit.Sts2.Core.Combat;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Entities.Powers;
using MegaCrit.Sts2.Core.GameActions;
using MegaCrit.Sts2.Core.HoverTips;
using MegaCrit.Sts2.Core.Localization;
using MegaCrit.Sts2.Core.Models.Encounters;
using MegaCrit.Sts2.Core.Models.Monsters;
using MegaCrit.Sts2.Core.MonsterMoves;
using MegaCrit.Sts2.Core.MonsterMoves.Intents;
using MegaCrit.Sts2.Core.MonsterMoves.MonsterMoveStateMachine;
using MegaCrit.Sts2.Core.Nodes.Combat;
using MegaCrit.Sts2.Core.Rooms;
using MegaCrit.Sts2.Core.ValueProps;

namespace MegaCrit.Sts2.Core.Models
{
    public abstract class AbstractModel
    {
        public string Id => GetType().Name;
    }

    // One canonical instance per model type.
    public static class ModelDb
    {
        private static readonly Dictionary<Type, AbstractModel> Canonical = [];

        public static T Monster<T>() where T : MonsterModel, new() => Get<T>();

        public static EncounterModel Encounter<T>() where T : EncounterModel, new() => Get<T>();

        private static T Get<T>() where T : AbstractModel, new()
        {
            if (!Canonical.TryGetValue(typeof(T), out var model))
                Canonical[typeof(T)] = model = new T();
            return (T)model;
        }
    }

    public abstract class MonsterModel : AbstractModel
    {
        public abstract int MinInitialHp { get; }
        public abstract int MaxInitialHp { get; }
        public virtual string? AttackSfx => null;
        public virtual string? DeathSfx => null;
        public virtual string? HurtSfx => null;
        public Creature Creature { get; internal set; } = null!;
        public MonsterMoveStateMachine? MoveStateMachine { get; private set; }

        public MonsterModel ToMutable() => (MonsterModel)MemberwiseClone();

        public virtual Task AfterAddedToRoom() => Task.CompletedTask;

        public virtual CreatureAnimator? GenerateAnimator(MegaSprite controller) => null;

        protected abstract MonsterMoveStateMachine GenerateMoveStateMachine();

        internal void SetUpMoveStateMachine() => MoveStateMachine = GenerateMoveStateMachine();

        public virtual List<BestiaryMonsterMove> GenerateBestiaryMoveList(NCreatureVisuals creatureVisuals)
        {
            var moves = GenerateMoveStateMachine().States.OfType<MoveState>()
                .Where(state => ShouldShowMoveInBestiary(state.Id))
                .Select(state => BestiaryMonsterMove.FromState(
                    GetBestiaryMoveName(state.Id.EndsWith("_MOVE") ? state.Id[..^"_MOVE".Length] : state.Id),
                    state.Id))
                .ToList();
            moves.Add(BestiaryMonsterMove.FromAnim("die", DeathSfx));
            return moves;
        }

        protected virtual bool ShouldShowMoveInBestiary(string moveStateId) => true;

        protected LocString GetBestiaryMoveName(string moveName) => new("monsters", $"{Id}.moves.{moveName}.title");
    }

    public abstract class EncounterModel : AbstractModel
    {
        public abstract RoomType RoomType { get; }
        public abstract IEnumerable<MonsterModel> AllPossibleMonsters { get; }

        protected abstract IReadOnlyList<(MonsterModel, string?)> GenerateMonsters();

        // What the host calls: the generated monsters, each of a type among AllPossibleMonsters.
        public IReadOnlyList<(MonsterModel Monster, string? Slot)> GenerateMonstersWithSlots()
        {
            var monsters = GenerateMonsters();
            foreach (var (monster, _) in monsters)
            {
                if (!AllPossibleMonsters.Any(possible => possible.GetType() == monster.GetType()))
                    throw new InvalidOperationException($"{Id} generated {monster.Id}, which is not one of its possible monsters");
            }
            return monsters;
        }
    }

    public abstract class PowerModel : AbstractModel
    {
        public abstract PowerType Type { get; }
        public abstract PowerStackType StackType { get; }
        public Creature Owner { get; internal set; } = null!;
        public decimal Amount { get; internal set; }

        // The game flashes the power's icon; nothing is drawn here.
        public void Flash()
        {
        }

        protected virtual IEnumerable<IHoverTip> ExtraHoverTips => [];

        public virtual Task BeforeSideTurnStart(PlayerChoiceContext choiceContext, CombatSide side,
            IReadOnlyList<Creature> participants, ICombatState combatState) => Task.CompletedTask;

        public virtual Task AfterDamageReceived(PlayerChoiceContext choiceContext, Creature target, DamageResult result,
            ValueProp props, Creature? dealer, CardModel? cardSource) => Task.CompletedTask;
    }
}

// Debuffs the monsters apply; in the stand-in they change no damage.
namespace MegaCrit.Sts2.Core.Models.Powers
{
    /// <summary>
    /// Nothing here ever lowers Amount, so these debuffs only pile up. In the game, Weak, Frail and
    /// Vulnerable each lose a stack at the end of their owner's turn.
    /// </summary>
    public abstract class DebuffPower : PowerModel
    {
        public override PowerType Type => PowerType.Debuff;
        public override PowerStackType StackType => PowerStackType.Counter;
    }

    public sealed class FrailPower : DebuffPower;

    public sealed class WeakPower : DebuffPower;

    public sealed class VulnerablePower : DebuffPower;

    public sealed class ConfusedPower : DebuffPower;
}

// The act's own encounter: one plain monster that stings every turn.
namespace MegaCrit.Sts2.Core.Models.Monsters
{
    public sealed class HiveDrone : MonsterModel
    {
        public override int MinInitialHp => 40;
        public override int MaxInitialHp => 44;

        protected override MonsterMoveStateMachine GenerateMoveStateMachine()
        {
            MoveState sting = new("STING_MOVE", _ => DamageCmd.Attack(6).FromMonster(this).Execute(null), new SingleAttackIntent(6));
            sting.FollowUpState = sting;
            return new MonsterMoveStateMachine([sting], sting);
        }
    }
}

namespace MegaCrit.Sts2.Core.Models.Encounters
{
    public sealed class HiveDroneEncounter : EncounterModel
    {
        public override RoomType RoomType => RoomType.Monster;
        public override IEnumerable<MonsterModel> AllPossibleMonsters => [ModelDb.Monster<HiveDrone>()];

        protected override IReadOnlyList<(MonsterModel, string?)> GenerateMonsters() => [(ModelDb.Monster<HiveDrone>().ToMutable(), null)];
    }
}

namespace MegaCrit.Sts2.Core.Models.Acts
{
    public sealed class Hive
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<EncounterModel> GenerateAllEncounters() => [ModelDb.Encounter<HiveDroneEncounter>()];
    }
}
