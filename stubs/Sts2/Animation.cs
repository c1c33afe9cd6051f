// Stand-in for the game's assembly (sts2): Spine sprites and their animator as plain state, nothing drawn.
namespace MegaCrit.Sts2.Core.Bindings.MegaSpine
{
    public sealed class MegaSprite(params string[] animations)
    {
        public string? CurrentAnimation { get; private set; }

        public MegaSkeleton GetSkeleton() => new(new MegaSkeletonData(animations));

        public void PlayAnimation(string name) => CurrentAnimation = name;
    }

    public sealed class MegaSkeleton(MegaSkeletonData data)
    {
        public MegaSkeletonData GetData() => data;
    }

    public sealed class MegaSkeletonData(string[] animations)
    {
        public bool HasAnimation(string name) => animations.Contains(name);
    }
}

namespace MegaCrit.Sts2.Core.Animation
{
    using MegaCrit.Sts2.Core.Bindings.MegaSpine;

    public sealed class AnimState(string name, bool isLooping = false)
    {
        public string Name => name;
        public bool IsLooping => isLooping;
        public AnimState? NextState { get; set; }
    }

    public sealed class CreatureAnimator
    {
        private readonly Dictionary<string, AnimState> _anyStates = [];
        private readonly MegaSprite _controller;

        public CreatureAnimator(AnimState initial, MegaSprite controller)
        {
            _controller = controller;
            _controller.PlayAnimation(initial.Name);
        }

        public void AddAnyState(string trigger, AnimState state) => _anyStates[trigger] = state;

        public void SetTrigger(string trigger)
        {
            if (_anyStates.TryGetValue(trigger, out var state))
                _controller.PlayAnimation(state.Name);
        }
    }
}

namespace MegaCrit.Sts2.Core.Nodes.Combat
{
    using MegaCrit.Sts2.Core.Bindings.MegaSpine;

    public sealed class NCreatureVisuals(MegaSprite? spineBody)
    {
        public MegaSprite? SpineBody => spineBody;
    }
}
