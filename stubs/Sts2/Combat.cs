// Stand-in for the game's assembly (sts2): creatures, the commands that change them, and a plain combat the host drives.
using MegaCrit.Sts2.Core.Animation;
using MegaCrit.Sts2.Core.Bindings.MegaSpine;
using MegaCrit.Sts2.Core.Combat;
using MegaCrit.Sts2.Core.Commands;
using MegaCrit.Sts2.Core.Entities.Cards;
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.GameActions;
using MegaCrit.Sts2.Core.GameActions.Multiplayer;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.ValueProps;

namespace MegaCrit.Sts2.Core.Entities.Creatures
{
    public sealed record DamageResult(int UnblockedDamage);

    public sealed class Creature(string name, int maxHp, CombatSide side, MonsterModel? monster = null)
    {
        public string Name => name;
        public int MaxHp { get; } = maxHp;
        public int CurrentHp { get; internal set; } = maxHp;
        public int Block { get; internal set; }
        public List<PowerModel> Powers { get; } = [];
        public CombatSide Side => side;
        public MonsterModel? Monster => monster;
        public ICombatState CombatState { get; internal set; } = null!;
        public MegaSprite? Sprite { get; internal set; }
        public CreatureAnimator? Animator { get; internal set; }
        public bool IsAlive => CurrentHp > 0;
    }
}

namespace MegaCrit.Sts2.Core.Combat
{
    public enum CombatSide { Player, Enemy }

    public interface ICombatState
    {
        IReadOnlyList<Creature> Creatures { get; }
    }

    public sealed class CombatState(int seed) : ICombatState
    {
        private readonly List<Creature> _creatures = [];
        private readonly Random _rng = new(seed);

        public IReadOnlyList<Creature> Creatures => _creatures;

        public Creature AddPlayer(int maxHp) => Add(new Creature("Player", maxHp, CombatSide.Player));

        public async Task AddEncounter(EncounterModel encounter)
        {
            foreach (var (monster, _) in encounter.GenerateMonstersWithSlots())
            {
                var hp = _rng.Next(monster.MinInitialHp, monster.MaxInitialHp + 1);
                var sprite = new MegaSprite();
                var creature = Add(new Creature(monster.Id, hp, CombatSide.Enemy, monster) { Sprite = sprite });
                monster.Creature = creature;
                creature.Animator = monster.GenerateAnimator(sprite);
                monster.SetUpMoveStateMachine();
                await monster.AfterAddedToRoom();
                monster.MoveStateMachine!.PickFirstMove(_rng);
            }
        }

        public async Task StartTurn(CombatSide side)
        {
            foreach (var creature in _creatures.Where(c => c.Side == side))
                creature.Block = 0;
            var participants = Living(side);
            foreach (var power in _creatures.SelectMany(c => c.Powers).ToList())
                await power.BeforeSideTurnStart(new ThrowingPlayerChoiceContext(), side, participants, this);
        }

        public async Task EnemyTurn()
        {
            foreach (var creature in Living(CombatSide.Enemy))
                await creature.Monster!.MoveStateMachine!.PerformNextMove(Living(CombatSide.Player), _rng);
        }

        private List<Creature> Living(CombatSide side) => _creatures.Where(c => c.Side == side && c.IsAlive).ToList();

        private Creature Add(Creature creature)
        {
            creature.CombatState = this;
            _creatures.Add(creature);
            return creature;
        }
    }
}

namespace MegaCrit.Sts2.Core.Commands
{
    public static class PowerCmd
    {
        public static Task Apply<T>(PlayerChoiceContext choiceContext, Creature target, decimal amount, Creature? applier,
            CardModel? cardSource) where T : PowerModel, new()
        {
            if (target.Powers.OfType<T>().FirstOrDefault() is { } power)
                power.Amount += amount;
            else
                target.Powers.Add(new T { Owner = target, Amount = amount });
            return Task.CompletedTask;
        }

        public static async Task Apply<T>(PlayerChoiceContext choiceContext, IEnumerable<Creature> targets, decimal amount,
            Creature? applier, CardModel? cardSource) where T : PowerModel, new()
        {
            foreach (var target in targets)
                await Apply<T>(choiceContext, target, amount, applier, cardSource);
        }

        public static Task ModifyAmount(PlayerChoiceContext choiceContext, PowerModel power, decimal offset, Creature? applier,
            CardModel? cardSource)
        {
            power.Amount += offset;
            return Task.CompletedTask;
        }
    }

    public static class CreatureCmd
    {
        public static Task GainBlock(Creature creature, decimal amount, ValueProp props, CardModel? cardSource)
        {
            // Frail on the creature is ignored here, while in the game it lowers the Block gained
            // from cards.
            creature.Block += (int)amount;
            return Task.CompletedTask;
        }

        public static Task TriggerAnim(Creature creature, string trigger, float waitTime)
        {
            creature.Animator?.SetTrigger(trigger);
            return Task.CompletedTask;
        }

        // Block takes the damage first, then HP; then every power in the combat hears of it.
        public static async Task<DamageResult> Damage(PlayerChoiceContext choiceContext, Creature target, decimal amount,
            ValueProp props, Creature? dealer, CardModel? cardSource)
        {
            var blocked = Math.Min(target.Block, (int)amount);
            target.Block -= blocked;
            var result = new DamageResult((int)amount - blocked);
            target.CurrentHp = Math.Max(0, target.CurrentHp - result.UnblockedDamage);
            foreach (var power in target.CombatState.Creatures.SelectMany(c => c.Powers).ToList())
                await power.AfterDamageReceived(choiceContext, target, result, props, dealer, cardSource);
            return result;
        }
    }

    public static class DamageCmd
    {
        public static AttackCommand Attack(decimal damage) => new(damage);
    }

    // Each hit is a powered attack on every living creature of the attacker's opposing side.
    public sealed class AttackCommand(decimal damage)
    {
        private int _hitCount = 1;
        private Creature? _attacker;
        private bool _playAnimOnce;
        private string? _attackerAnim;

        public AttackCommand WithHitCount(int hitCount) { _hitCount = hitCount; return this; }
        public AttackCommand FromMonster(MonsterModel monster) { _attacker = monster.Creature; return this; }
        public AttackCommand OnlyPlayAnimOnce() { _playAnimOnce = true; return this; }
        public AttackCommand WithAttackerAnim(string trigger, float delay) { _attackerAnim = trigger; return this; }

        // Sound and visual effects: nothing is played here.
        public AttackCommand WithAttackerFx(string? vfx, string? sfx) => this;
        public AttackCommand WithHitFx(string? vfx) => this;

        public async Task Execute(PlayerChoiceContext? choiceContext)
        {
            var attacker = _attacker!;
            for (var hit = 0; hit < _hitCount; hit++)
            {
                if (_attackerAnim != null && (hit == 0 || !_playAnimOnce))
                    await CreatureCmd.TriggerAnim(attacker, _attackerAnim, 0f);
                foreach (var target in attacker.CombatState.Creatures.Where(c => c.Side != attacker.Side && c.IsAlive).ToList())
                    await CreatureCmd.Damage(choiceContext ?? new ThrowingPlayerChoiceContext(), target, damage, ValueProp.Move, attacker, null);
            }
        }
    }
}
