namespace CallaDex.Resource
{
    public sealed partial class MineralOutcropPatch
    {
        private readonly partial struct FaceKey
        {
            // Exact per-component equality, matching GetHashCode, so shared faces meet in one
            // dictionary entry.
            public bool Equals(FaceKey other)
            {
                return count == other.count && a.Equals(other.a) && b.Equals(other.b) && c.Equals(other.c) && d.Equals(other.d);
            }
        }
    }
}
