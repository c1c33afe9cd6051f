// Stand-in for the game's assembly (sts2): the small types the mod names, doing plainly what the game does.
namespace MegaCrit.Sts2.Core.Modding
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ModInitializerAttribute(string initializerMethod) : Attribute
    {
        public string InitializerMethod => initializerMethod;
    }
}

namespace MegaCrit.Sts2.Core.Logging
{
    public sealed class Logger(string name)
    {
        public string Name => name;
    }
}

namespace MegaCrit.Sts2.Core.Rooms
{
    public enum RoomType { Monster }
}

namespace MegaCrit.Sts2.Core.Localization
{
    public sealed record LocString(string Table, string Key);
}

namespace MegaCrit.Sts2.Core.Entities.Ascension
{
    public enum AscensionLevel { None, ToughEnemies, DeadlyEnemies }
}

namespace MegaCrit.Sts2.Core.Helpers
{
    using MegaCrit.Sts2.Core.Entities.Ascension;

    public static class AscensionHelper
    {
        // The run's current level, set by the host when a run starts.
        public static AscensionLevel Level { get; set; }

        public static bool HasAscension(AscensionLevel level) => Level >= level;

        public static T GetValueIfAscension<T>(AscensionLevel level, T ascensionValue, T normalValue) =>
            HasAscension(level) ? ascensionValue : normalValue;
    }
}

namespace MegaCrit.Sts2.Core.Entities.Powers
{
    public enum PowerType { Buff, Debuff }

    public enum PowerStackType { Counter }
}

namespace MegaCrit.Sts2.Core.Entities.Cards
{
    public abstract class CardModel;
}

namespace MegaCrit.Sts2.Core.GameActions
{
    public abstract class PlayerChoiceContext;
}

namespace MegaCrit.Sts2.Core.GameActions.Multiplayer
{
    // A context for actions that never ask the player to choose.
    public sealed class ThrowingPlayerChoiceContext : PlayerChoiceContext;
}

namespace MegaCrit.Sts2.Core.HoverTips
{
    public interface IHoverTip;

    public enum StaticHoverTip { Block }

    public static class HoverTipFactory
    {
        public static IHoverTip Static(StaticHoverTip tip) => new StaticTip(tip);

        private sealed record StaticTip(StaticHoverTip Tip) : IHoverTip;
    }
}

namespace MegaCrit.Sts2.Core.ValueProps
{
    [Flags]
    public enum ValueProp { None = 0, Move = 1 }

    public static class ValuePropExtensions
    {
        public static bool IsPoweredAttack(this ValueProp props) => props.HasFlag(ValueProp.Move);
    }
}
