// Stand-in for the game's assembly (sts2): monster moves, intents, bestiary entries and the move state machine.
using MegaCrit.Sts2.Core.Entities.Creatures;
using MegaCrit.Sts2.Core.Localization;
using MegaCrit.Sts2.Core.MonsterMoves;
using MegaCrit.Sts2.Core.MonsterMoves.Intents;

namespace MegaCrit.Sts2.Core.MonsterMoves
{
    public enum MoveRepeatType { CannotRepeat, CanRepeatForever }

    public sealed record BestiaryMonsterMove(LocString? Name, string? StateId, string? Animation, string? Sfx, Func<Task>? Action)
    {
        public bool StopsOtherSfx { get; private init; }

        public static BestiaryMonsterMove FromAction(LocString name, Func<Task> action) => new(name, null, null, null, action);

        public static BestiaryMonsterMove FromState(LocString name, string stateId) => new(name, stateId, null, null, null);

        public static BestiaryMonsterMove FromAnim(string animation, string? sfx) => new(null, null, animation, sfx, null);

        public BestiaryMonsterMove StopOtherSfx() => this with { StopsOtherSfx = true };
    }
}

namespace MegaCrit.Sts2.Core.MonsterMoves.Intents
{
    public abstract record AbstractIntent;

    public sealed record SingleAttackIntent(int Damage) : AbstractIntent;

    public sealed record MultiAttackIntent(int Damage, int Hits) : AbstractIntent;

    public sealed record DebuffIntent : AbstractIntent
    {
        public DebuffIntent(bool strength = false) => Strength = strength;

        public bool Strength { get; }
    }

    public sealed record CardDebuffIntent : AbstractIntent;
}

namespace MegaCrit.Sts2.Core.MonsterMoves.MonsterMoveStateMachine
{
    public abstract class MonsterState(string id)
    {
        public string Id => id;

        internal abstract MoveState Resolve(IReadOnlyList<string> history, Random rng);
    }

    public sealed class MoveState(string id, Func<IReadOnlyList<Creature>, Task> move, params AbstractIntent[] intents)
        : MonsterState(id)
    {
        public IReadOnlyList<AbstractIntent> Intents => intents;
        public MonsterState? FollowUpState { get; set; }

        internal Task Perform(IReadOnlyList<Creature> targets) => move(targets);

        internal override MoveState Resolve(IReadOnlyList<string> history, Random rng) => this;
    }

    // Picks by weight among the branches that the move history still allows.
    public sealed class RandomBranchState(string id) : MonsterState(id)
    {
        private readonly List<(MonsterState State, int MaxTimesInARow, float Weight)> _branches = [];

        public void AddBranch(MonsterState state, int maxTimesInARow, float weight) =>
            _branches.Add((state, maxTimesInARow, weight));

        public void AddBranch(MonsterState state, MoveRepeatType repeatType, float weight) =>
            AddBranch(state, repeatType == MoveRepeatType.CannotRepeat ? 1 : int.MaxValue, weight);

        internal override MoveState Resolve(IReadOnlyList<string> history, Random rng)
        {
            var allowed = _branches
                .Where(b => history.Reverse().TakeWhile(moveId => moveId == b.State.Id).Count() < b.MaxTimesInARow)
                .ToList();
            var roll = rng.NextDouble() * allowed.Sum(b => b.Weight);
            var picked = allowed.FirstOrDefault(b => (roll -= b.Weight) < 0, allowed[^1]);
            return picked.State.Resolve(history, rng);
        }
    }

    public sealed class MonsterMoveStateMachine(IReadOnlyList<MonsterState> states, MonsterState initial)
    {
        private readonly List<string> _history = [];

        public IReadOnlyList<MonsterState> States => states;
        public IReadOnlyList<string> History => _history;
        public MoveState NextMove { get; private set; } = null!;

        internal void PickFirstMove(Random rng) => NextMove = initial.Resolve(_history, rng);

        internal async Task PerformNextMove(IReadOnlyList<Creature> targets, Random rng)
        {
            await NextMove.Perform(targets);
            _history.Add(NextMove.Id);
            NextMove = NextMove.FollowUpState!.Resolve(_history, rng);
        }
    }
}
