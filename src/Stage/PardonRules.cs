/*
 * Body states and rejection reasons. Rejections count up from NotDead = 0 to Waiting = 5, then
 * ChallengeRun jumps to 9.
 */
namespace CallaDex.Stage
{
    public enum PardonBody
    {
        Alive,
        Ground,
        Carried,
        Reviving
    }

    public enum PardonReject
    {
        NotDead,
        TooFewPlayers,
        NoSurvivor,
        Carried,
        Reviving,
        Waiting,
        ChallengeRun = 9
    }
}
