// Stand-in for Unity Gaming Services Core: initialization completes at once in this process.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Unity.Services.Core
{
    public enum ServicesInitializationState
    {
        Uninitialized,
        Initializing,
        Initialized
    }

    public class InitializationOptions
    {
    }

    public static class UnityServices
    {
        public static ServicesInitializationState State { get; private set; } = ServicesInitializationState.Uninitialized;

        public static Task InitializeAsync() => InitializeAsync(null);

        public static Task InitializeAsync(InitializationOptions options)
        {
            // The state jumps straight to Initialized without passing through Initializing, and
            // options is ignored.
            State = ServicesInitializationState.Initialized;
            return Task.CompletedTask;
        }
    }
}
