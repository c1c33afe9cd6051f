/*
 * Defines a monster-room encounter containing one Snecko. AllPossibleMonsters lists the shared
 * model, and GenerateMonsters returns the ToMutable() result of that model paired with a null
 * second element.
 */
using BaseLib.Utils.Attributes;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Rooms;
using SnakeMod.SnakeModCode.Monsters;

namespace SnakeMod.SnakeModCode.Encounters;

[CustomID("SNAKE_MOD-SNECKO_ENCOUNTER")]
public sealed class SneckoEncounter : EncounterModel
{
    public override RoomType RoomType => RoomType.Monster;

    public override IEnumerable<MonsterModel> AllPossibleMonsters =>
    [
        ModelDb.Monster<Snecko>()
    ];

    protected override IReadOnlyList<(MonsterModel, string?)> GenerateMonsters()
    {
        return [(ModelDb.Monster<Snecko>().ToMutable(), null)];
    }
}
