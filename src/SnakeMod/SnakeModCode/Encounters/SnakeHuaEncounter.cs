/*
 * Defines a monster-room encounter containing one SnakeHua. AllPossibleMonsters lists the shared
 * model, and GenerateMonsters returns the ToMutable() result of that model paired with a null
 * second element.
 */
using BaseLib.Utils.Attributes;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Rooms;
using SnakeMod.SnakeModCode.Monsters;

namespace SnakeMod.SnakeModCode.Encounters;

[CustomID("SNAKE_MOD-SNAKE_HUA_ENCOUNTER")]
public sealed class SnakeHuaEncounter : EncounterModel
{
    public override RoomType RoomType => RoomType.Monster;

    public override IEnumerable<MonsterModel> AllPossibleMonsters =>
    [
        ModelDb.Monster<SnakeHua>()
    ];

    protected override IReadOnlyList<(MonsterModel, string?)> GenerateMonsters()
    {
        return [(ModelDb.Monster<SnakeHua>().ToMutable(), null)];
    }
}
