/*
 * Three eras numbered one to three, so zero is not a named value.
 */
using System;

public enum TimeZone
{
    StoneAge = 1,
    SteamPunk = 2,
    SpaceZone = 3
}
