// Stand-in for Unity's Playables and Animations playables: a graph that holds its playables and passes parameters to
// the animator controller data; evaluating advances the bound Animator's clock.
using System;
using System.Collections.Generic;
using UnityEngine.Animations;

namespace UnityEngine.Playables
{
    public enum DirectorUpdateMode { DSPClock = 0, GameTime = 1, UnscaledGameTime = 2, Manual = 3 }
    public enum PlayState { Paused = 0, Playing = 1 }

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
        public readonly Dictionary<int, int> ints = new Dictionary<int, int>();
        public readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        public double time;
        public double speed = 1.0;
        public bool Valid => graph != null && !graph.destroyed;
    }

    public struct PlayableGraph
    {
        internal GraphData data;

        public static PlayableGraph Create() => Create(null);
        public static PlayableGraph Create(string name) => new PlayableGraph { data = new GraphData { name = name } };

        public bool IsValid() => data != null && !data.destroyed;
        public bool IsPlaying() => IsValid() && data.playing;
        public bool IsDone() => false;
        public string GetEditorName() => data?.name;
        public void Play() { if (IsValid()) data.playing = true; }
        public void Stop() { if (IsValid()) data.playing = false; }
        public void Destroy()
        {
            if (data == null || data.destroyed) return;
            data.destroyed = true;
            foreach (Animator a in data.outputs) if (a != null && a.boundOutputs > 0) a.boundOutputs--;
        }
        public void SetTimeUpdateMode(DirectorUpdateMode value) { if (IsValid()) data.updateMode = value; }
        public DirectorUpdateMode GetTimeUpdateMode() => IsValid() ? data.updateMode : DirectorUpdateMode.GameTime;
        public int GetOutputCount() => IsValid() ? data.outputs.Count : 0;
        public int GetPlayableCount() => IsValid() ? data.playables.Count : 0;
        public void Evaluate() => Evaluate(0f);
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
        public static Playable Null => default;
        public bool IsValid() => data != null && data.Valid;
    }

    public struct PlayableOutput
    {
        internal GraphData graph;
        public static PlayableOutput Null => default;
        public bool IsOutputValid() => graph != null && !graph.destroyed;
    }

    public static class PlayableExtensions
    {
        public static bool IsValid(this Playable playable) => playable.IsValid();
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
        public bool IsNull() => !IsValid();
        public void Destroy() { if (IsValid()) data.graph.playables.Remove(data); }
        public double GetTime() => IsValid() ? data.time : 0.0;
        public void SetTime(double value) { if (IsValid()) data.time = value; }
        public double GetSpeed() => IsValid() ? data.speed : 0.0;
        public void SetSpeed(double value) { if (IsValid()) data.speed = value; }

        private AnimatorControllerParameter[] Parameters => IsValid() && data.controller != null ? data.controller.parameterList.ToArray() : Array.Empty<AnimatorControllerParameter>();
        public int GetParameterCount() => Parameters.Length;
        public AnimatorControllerParameter GetParameter(int index) => Parameters[index];

        public void SetFloat(string name, float value) => SetFloat(Animator.StringToHash(name), value);
        public void SetFloat(int id, float value) { if (IsValid()) data.floats[id] = value; }
        public float GetFloat(string name) => GetFloat(Animator.StringToHash(name));
        public float GetFloat(int id) => IsValid() && data.floats.TryGetValue(id, out float v) ? v : 0f;
        public void SetBool(string name, bool value) => SetBool(Animator.StringToHash(name), value);
        public void SetBool(int id, bool value) { if (IsValid()) data.bools[id] = value; }
        public bool GetBool(string name) => GetBool(Animator.StringToHash(name));
        public bool GetBool(int id) => IsValid() && data.bools.TryGetValue(id, out bool v) && v;
        public void SetInteger(string name, int value) => SetInteger(Animator.StringToHash(name), value);
        public void SetInteger(int id, int value) { if (IsValid()) data.ints[id] = value; }
        public int GetInteger(string name) => GetInteger(Animator.StringToHash(name));
        public int GetInteger(int id) => IsValid() && data.ints.TryGetValue(id, out int v) ? v : 0;
        public void SetTrigger(string name) => SetBool(name, true);
        public void SetTrigger(int id) => SetBool(id, true);
        public void ResetTrigger(string name) => SetBool(name, false);
        public void ResetTrigger(int id) => SetBool(id, false);
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) { }
        public void CrossFade(string stateName, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity) { }
        public void CrossFade(int stateNameHash, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity) { }
        public int GetLayerCount() => IsValid() && data.controller != null ? Math.Max(1, data.controller.layers) : 0;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => default;
        public bool IsInTransition(int layerIndex) => false;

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

        public bool IsOutputValid() => graph != null && !graph.destroyed;
        public Animator GetTarget() => target;
        public void SetTarget(Animator value)
        {
            if (graph == null) return;
            graph.outputs.Remove(target);
            if (target != null && target.boundOutputs > 0) target.boundOutputs--;
            target = value;
            graph.outputs.Add(value);
            if (value != null) value.boundOutputs++;
        }
        public void SetSourcePlayable<T>(T value) where T : struct, IPlayable
        {
            if (value is AnimatorControllerPlayable a) source = a;
        }
        public void SetSourcePlayable(Playable value) => source = value;
        public Playable GetSourcePlayable() => source;
        public void SetWeight(float value) { }
        public float GetWeight() => 1f;

        public static implicit operator PlayableOutput(AnimationPlayableOutput output) => new PlayableOutput { graph = output.graph };
    }
}

namespace UnityEngine.AI
{
    public enum ObstacleAvoidanceType { NoObstacleAvoidance = 0, LowQualityObstacleAvoidance = 1, MedQualityObstacleAvoidance = 2, GoodQualityObstacleAvoidance = 3, HighQualityObstacleAvoidance = 4 }
    public enum NavMeshPathStatus { PathComplete = 0, PathPartial = 1, PathInvalid = 2 }

    public sealed class NavMeshPath
    {
        internal Vector3[] points = Array.Empty<Vector3>();
        public Vector3[] corners => (Vector3[])points.Clone();
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;
        public void ClearCorners() { points = Array.Empty<Vector3>(); status = NavMeshPathStatus.PathInvalid; }
    }

    // No navigation mesh is baked here: the agent holds its settings, and its destination is where it is told to go.
    public sealed class NavMeshAgent : Behaviour
    {
        private Vector3 destinationValue;
        private bool hasPathValue;

        public float speed { get; set; } = 3.5f;
        public float angularSpeed { get; set; } = 120f;
        public float acceleration { get; set; } = 8f;
        public float stoppingDistance { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public float baseOffset { get; set; }
        public bool autoBraking { get; set; } = true;
        public bool autoRepath { get; set; } = true;
        public bool updatePosition { get; set; } = true;
        public bool updateRotation { get; set; } = true;
        public bool isStopped { get; set; }
        public int areaMask { get; set; } = -1;
        public int agentTypeID { get; set; }
        public ObstacleAvoidanceType obstacleAvoidanceType { get; set; } = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
        public int avoidancePriority { get; set; } = 50;
        public Vector3 velocity { get; set; }
        public Vector3 desiredVelocity => Vector3.zero;
        public Vector3 nextPosition { get => transform.position; set => transform.position = value; }
        public bool isOnNavMesh => false;
        public bool pathPending => false;
        public bool hasPath => hasPathValue;
        public float remainingDistance => hasPathValue ? Vector3.Distance(transform.position, destinationValue) : float.PositiveInfinity;
        public Vector3 destination { get => destinationValue; set => SetDestination(value); }
        public NavMeshPathStatus pathStatus => hasPathValue ? NavMeshPathStatus.PathComplete : NavMeshPathStatus.PathInvalid;

        public bool SetDestination(Vector3 target)
        {
            destinationValue = target;
            hasPathValue = false;
            return false;
        }
        public void ResetPath() => hasPathValue = false;
        public bool Warp(Vector3 newPosition) { transform.position = newPosition; return false; }
        public void Move(Vector3 offset) => transform.position += offset;
        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path) { path?.ClearCorners(); return false; }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = default;
            return false;
        }
        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path?.ClearCorners();
            return false;
        }
    }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public int mask { get; set; }
        public bool hit { get; set; }
    }
}
