/*
 * Enums for content policy, environment, entry route and readiness level. All start at 1, so a
 * default-initialized zero names none of them.
 */
namespace CallaDex.QA.Contracts
{
    public enum QaContentPolicy
    {
        Full = 1,
        Demo = 2,
    }

    public enum QaEnvironment
    {
        EditorLocal = 1,
        EditorLan = 2,
        EditorDedicated = 3,
        DevelopmentLocal = 4,
        DevelopmentLan = 5,
        DevelopmentDedicated = 6,
        DedicatedServer = 7,
    }

    public enum QaEntryRoute
    {
        Local = 1,
        Room = 2,
        Stage = 3,
    }

    public enum QaReadiness
    {
        RuntimeReady = 1,
        SessionServicesReady = 2,
        EntryReady = 3,
        ScenarioReady = 4,
    }
}
