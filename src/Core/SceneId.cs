/*
 * Scene identifiers with explicit values declared out of numeric order; no member uses 2, so
 * casting 2 yields an unnamed SceneId.
 */
namespace CallaDex.Core
{
    public enum SceneId
    {
        Bootstrap = 0,
        MainMenu = 1,
        Gameplay = 3,
        WaitingRoom = 8,
        Demo = 10,
        Maintenance = 4,

        Stage2 = 5,
        Stage3 = 6,
        Result = 7,
        Tutorial = 9,

        Stage4 = 11,
        Endless = 13,
        SupplyRoute = 12,

        Challenge = 14,
        SpringChapter2 = 15,
        LegacySummer = 16,
        WinterWolf = 17
    }
}
