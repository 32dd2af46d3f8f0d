/*
 * Integer keys for room-wide values, Master at zero through CurrentGameState at ten.
 */
using UnityEngine;

namespace Mivalix.Network
{
public enum RoomProperty : int {

    Master,
    StartTime,
    RedTeamCount,
    BlueTeamCount,
    GrayTeamCount,
    BlueTeamScore,
    RedTeamScore,
    GrayTeamScore,
    GameMode,
    Winner,
    CurrentGameState,
};
}
