// Stand-in for Unity's Playables and Animations playables: a graph that holds its playables and passes parameters to
// the animator controller data; evaluating advances the bound Animator's clock.
using System;
using System.Collections.Generic;
using UnityEngine.Animations;

namespace UnityEngine.Playables
{
    public enum DirectorUpdateMode { DSPClock = 0, GameTime = 1, UnscaledGameTime = 2, Manual = 3 }

    internal sealed class GraphData
    {
        public string name;
        public bool destroyed;
        public bool playing;
        public DirectorUpdateMode updateMode = DirectorUpdateMode.GameTime;
        public readonly List<Animator> outputs = new List<Animator>();
        public readonly List<PlayableData> playables = new List<PlayableData>();
    }

    internal sealed class PlayableData
    {
        public GraphData graph;
        public RuntimeAnimatorController controller;
        public readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        public double time;
        public double speed = 1.0;
        public bool Valid => graph != null && !graph.destroyed;
    }

    public struct PlayableGraph
    {
        internal GraphData data;

        public static PlayableGraph Create(string name) => new PlayableGraph { data = new GraphData { name = name } };

        public bool IsValid() => data != null && !data.destroyed;
        /// <summary>
        /// In this stub, Play only sets a flag and nothing advances the graph on its own, unlike
        /// Unity, where a playing graph updates each frame unless its update mode is Manual; here
        /// time moves only through Evaluate.
        /// </summary>
        public void Play() { if (IsValid()) data.playing = true; }
        public void Destroy()
        {
            if (data == null || data.destroyed) return;
            data.destroyed = true;
            foreach (Animator a in data.outputs) if (a != null && a.boundOutputs > 0) a.boundOutputs--;
        }
        public void SetTimeUpdateMode(DirectorUpdateMode value) { if (IsValid()) data.updateMode = value; }
        public void Evaluate(float deltaTime)
        {
            if (!IsValid()) return;
            foreach (PlayableData p in data.playables) p.time += deltaTime * p.speed;
            foreach (Animator a in data.outputs) if (a != null) a.Update(deltaTime);
        }
    }

    public struct Playable
    {
        internal PlayableData data;
    }

    public interface IPlayable { }
}

namespace UnityEngine.Animations
{
    using UnityEngine.Playables;

    public struct AnimatorControllerPlayable : IPlayable
    {
        internal PlayableData data;

        public static AnimatorControllerPlayable Null => default;

        public static AnimatorControllerPlayable Create(PlayableGraph graph, RuntimeAnimatorController controller)
        {
            if (!graph.IsValid()) return Null;
            PlayableData d = new PlayableData { graph = graph.data, controller = controller };
            graph.data.playables.Add(d);
            return new AnimatorControllerPlayable { data = d };
        }

        public bool IsValid() => data != null && data.Valid;

        private AnimatorControllerParameter[] Parameters => IsValid() && data.controller != null ? data.controller.parameterList.ToArray() : Array.Empty<AnimatorControllerParameter>();
        public int GetParameterCount() => Parameters.Length;
        public AnimatorControllerParameter GetParameter(int index) => Parameters[index];

        public void SetFloat(string name, float value) => SetFloat(Animator.StringToHash(name), value);
        public void SetFloat(int id, float value) { if (IsValid()) data.floats[id] = value; }

        public static implicit operator Playable(AnimatorControllerPlayable playable) => new Playable { data = playable.data };
    }

    public struct AnimationPlayableOutput
    {
        internal GraphData graph;
        internal Animator target;
        internal Playable source;

        public static AnimationPlayableOutput Null => default;

        public static AnimationPlayableOutput Create(PlayableGraph graph, string name, Animator target)
        {
            if (!graph.IsValid()) return Null;
            graph.data.outputs.Add(target);
            if (target != null) target.boundOutputs++;
            return new AnimationPlayableOutput { graph = graph.data, target = target };
        }

        /// <summary>
        /// In this stub, only an AnimatorControllerPlayable is kept as the source and any other
        /// playable type is silently ignored, unlike Unity, which accepts any playable.
        /// </summary>
        public void SetSourcePlayable<T>(T value) where T : struct, IPlayable
        {
            if (value is AnimatorControllerPlayable a) source = a;
        }
    }
}

namespace UnityEngine.AI
{
    // No navigation mesh is baked here: the agent holds its settings, and its destination is where it is told to go.
    public sealed class NavMeshAgent : Behaviour
    {
        private Vector3 destinationValue;
        private bool hasPathValue;
    }
}
