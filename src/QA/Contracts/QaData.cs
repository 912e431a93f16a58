/*
 * Enums for where a QA operation runs, which identity space a reference belongs to, and what kind
 * of input a value takes. Each starts at 1, so a default zero matches no member.
 */
namespace CallaDex.QA.Contracts
{
    public enum QaExecutionSite
    {
        LocalClient = 1,
        Authority = 2,
    }

    public enum QaIdentitySpace
    {
        NgoClient = 1,
        AdvancePlayer = 2,
        DedicatedClient = 3,
        PlayerSeat = 4,
        WorldEntity = 5,
        OwnedCart = 6,
        LocalClient = 7,
    }

    public enum QaInputKind
    {
        Boolean = 1,
        Integer = 2,
        Number = 3,
        String = 4,
        UInt64 = 5,
        Choice = 6,
        CatalogReference = 7,
        TargetReference = 8,
        Position = 9,
        Object = 10,
        Array = 11,
    }
}
