// Stand-in for the BaseLib modding library: the bases, the attribute and the log-window entry points the mod uses or patches.
using System.Runtime.CompilerServices;
using MegaCrit.Sts2.Core.Animation;
using MegaCrit.Sts2.Core.Bindings.MegaSpine;
using MegaCrit.Sts2.Core.Models;

namespace BaseLib.Abstracts
{
    public abstract class CustomMonsterModel : MonsterModel
    {
        public virtual string? CustomVisualPath => null;
        public virtual string? CustomAttackSfx => null;
        public virtual string? CustomDeathSfx => null;
        public override string? AttackSfx => CustomAttackSfx;
        public override string? DeathSfx => CustomDeathSfx;

        public virtual CreatureAnimator? SetupCustomAnimationStates(MegaSprite controller) => null;

        public override CreatureAnimator? GenerateAnimator(MegaSprite controller) => SetupCustomAnimationStates(controller);
    }

    public abstract class CustomPowerModel : PowerModel
    {
        public virtual string? CustomPackedIconPath => null;
        public virtual string? CustomBigIconPath => null;
    }
}

namespace BaseLib.Utils.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CustomIDAttribute(string id) : Attribute
    {
        public string Id => id;
    }
}

namespace BaseLib.BaseLibScenes
{
    // The log window as a state the host can read; nothing is drawn.
    public static class NLogWindow
    {
        public static bool IsOpen { get; internal set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void OpenOnErr() => IsOpen = true;
    }
}

namespace BaseLib.Commands
{
    public static class OpenLogWindow
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void OpenWindow() => BaseLibScenes.NLogWindow.IsOpen = true;
    }
}
