namespace CallaDex.Enemy{
    public sealed partial class EnemyTheft
    {
        /// <summary>
        /// The same spot offering the same goods: ground id, position, source, source id and
        /// holding all equal.
        /// </summary>
        public static bool Same(EnemyTheftCandidate a,EnemyTheftCandidate b)
        {
            return a.GroundId==b.GroundId&&a.Position==b.Position&&a.Source==b.Source&&
                a.SourceId==b.SourceId&&Equals(a.Holding,b.Holding);
        }
    }
}
