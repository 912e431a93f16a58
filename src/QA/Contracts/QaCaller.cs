/*
 * Pairs a caller identity with authority and locality flags, refusing any identity whose IsValid
 * is false; the flags are stored as given.
 */
using System;

namespace CallaDex.QA.Contracts
{
    public readonly struct QaCaller
    {
        public QaIdentity Identity { get; }
        public bool IsAuthority { get; }
        public bool IsLocal { get; }

        public QaCaller(QaIdentity identity, bool isAuthority, bool isLocal)
        {
            if (!identity.IsValid) throw new ArgumentException("A trusted caller identity is required.");
            Identity = identity;
            IsAuthority = isAuthority;
            IsLocal = isLocal;
        }
    }
}
