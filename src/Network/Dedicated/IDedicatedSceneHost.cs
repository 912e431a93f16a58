/*
 * Exposes a nullable current scene and a bool-returning scene entry attempt.
 */
using CallaDex.Core;

namespace CallaDex.Network.Dedicated
{
    public interface IDedicatedSceneHost
    {
        System.Nullable<SceneId> CurrentScene { get; }

        bool TryEnterScene(SceneId scene);
    }
}
