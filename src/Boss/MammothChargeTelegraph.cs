/*
 * Works out the rectangular lane a mammoth charge will sweep and draws it as a warning quad during
 * the charge's telegraph phase. The rules class derives the lane from boss yaw and MammothRules
 * and tests points against it. The component builds one quad at Awake, then each LateUpdate moves
 * and turns it to the boss and fades it in as the strike nears.
 */
using CallaDex.Combat;
using CallaDex.Core;
using CallaDex.Interaction;
using CallaDex.Network;
using CallaDex.Network.Advance;
using CallaDex.Network.Proto;
using UnityEngine;

namespace CallaDex.Boss
{
	/// <summary>돌진 예고 수학입니다. 화면 표시와 분리해 필드 폭과 플레이어 반경을 시험합니다.</summary>
	public readonly struct MammothChargeLane
	{
		public readonly Vector2 StartLeft, StartRight, EndLeft, EndRight;
		public readonly Vector2 Start, Forward;
		public readonly float Length, Width;
		public MammothChargeLane(Vector2 start, Vector2 forward, float length, float width)
		{
			Start = start; Forward = forward; Length = length; Width = width;
			// Forward turned a quarter turn at half width: forward (0,1) with width 4 gives side
			// (2,0), so StartLeft is start-(2,0) and StartRight start+(2,0).
			var side = new Vector2(forward.y, -forward.x) * (width * .5f);
			StartLeft = start - side; StartRight = start + side;
			EndLeft = StartLeft + forward * length; EndRight = StartRight + forward * length;
		}
	}

	public static class MammothChargeTelegraphRules
	{
		public static MammothChargeLane Lane(Vector2 boss, float yawDegrees, MammothRules rules)
		{
			float radians = yawDegrees * Mathf.Deg2Rad;
			// Yaw 0 points along +y, which Point maps to world +z; positive yaw turns toward +x,
			// matching how Quaternion.Euler turns the mesh in LateUpdate.
			var forward = new Vector2(Mathf.Sin(radians), Mathf.Cos(radians));
			return new MammothChargeLane(boss, forward,
				rules.Attacks.charge.maxDistance,
				2f * (rules.BodyRadius + rules.Attacks.charge.playerRadius));
		}

		public static bool Contains(MammothChargeLane lane, Vector2 point)
		{
			var offset = point - lane.Start;
			float along = Vector2.Dot(offset, lane.Forward);
			float across = Vector2.Dot(offset, new Vector2(lane.Forward.y, -lane.Forward.x));
			// The 0.0001 tolerance keeps edge points inside: with start (0,0), forward (0,1),
			// length 10, width 4, point (1.9,5) is inside and (2.1,5) is not.
			return along >= -0.0001f && along <= lane.Length + 0.0001f
				&& Mathf.Abs(across) <= lane.Width * .5f + 0.0001f;
		}
	}

	[DisallowMultipleComponent]
	public sealed class MammothChargeTelegraph : MonoBehaviour
	{
		private MammothEncounter encounter;
		private Mesh mesh;
		private MeshRenderer display;
		private MaterialPropertyBlock block;

		private void Awake()
		{
			encounter = GetComponent<MammothEncounter>();
			// The quad is built once at origin with yaw 0, so its size follows the rules as they
			// stood at Awake.
			var preview = MammothChargeTelegraphRules.Lane(Vector2.zero, 0f, MammothRules.Current);
			var node = new GameObject("ChargeTelegraph");
			node.transform.SetParent(transform, false);
			node.AddComponent<IgnoreInteractionHighlight>();
			mesh = new Mesh { name = "매머드 돌진 예고" };
			mesh.vertices = new[]
			{
				Point(preview.StartLeft), Point(preview.EndLeft), Point(preview.EndRight), Point(preview.StartRight)
			};
			mesh.triangles = new[] { 0, 1, 2, 0, 2, 3 };
			mesh.RecalculateBounds();
			node.AddComponent<MeshFilter>().sharedMesh = mesh;
			display = node.AddComponent<MeshRenderer>();
			display.sharedMaterial = Resources.Load<Material>("Bomb/Warning");
			display.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			display.receiveShadows = false;
			display.enabled = false;
			block = new MaterialPropertyBlock();
		}

		private static Vector3 Point(Vector2 point) { return new Vector3(point.x, 0f, point.y); }

		private void LateUpdate()
		{
			// While simulation is paused the quad keeps its last visibility and colour.
			if (!CallaDex.Core.SimulationTime.Advancing) return;
			if (encounter == null || !encounter.isActiveAndEnabled || !encounter.TryGetDisplay(out var state)
				|| state.Phase != BossPhase.Awake || state.Attack != BossAttack.Charge
				|| state.AttackPhase != BossAttackPhase.Telegraph)
			{
				display.enabled = false;
				return;
			}
			display.enabled = true;
			var wanted = display.transform;
			wanted.SetPositionAndRotation(
				new Vector3(state.Position.x, .08f, state.Position.z),
				Quaternion.Euler(0f, state.AttackYaw, 0f));
			var scale = transform.lossyScale;
			wanted.localScale = new Vector3(1f / scale.x, 1f / scale.y, 1f / scale.z);
			// Clients read the server clock; the authority uses its advance clock, or simulation
			// time when none is linked.
			double now = !NetworkAuthority.IsAuthority
				? CombatPlayers.ServerNow()
				: (AdvanceLink.Current.Authority?.Now ?? SimulationTime.timeAsDouble);
			double duration = state.StrikeAt - state.AttackStartedAt;
			// Start 10, strike 12, now 11.5 give t 0.75 and alpha 0.7; a zero or negative duration
			// shows full alpha 0.85.
			float t = duration > 0d ? Mathf.Clamp01((float)((now - state.AttackStartedAt) / duration)) : 1f;
			block.SetColor("_Color", new Color(1f, .24f, .08f, Mathf.Lerp(.25f, .85f, t)));
			display.SetPropertyBlock(block);
		}

		private void OnDisable()
		{
			if (display != null) display.enabled = false;
		}

		private void OnDestroy()
		{
			if (mesh != null)
			{
				if (Application.isPlaying) Destroy(mesh);
				else DestroyImmediate(mesh);
			}
			if (display != null)
			{
				if (Application.isPlaying) Destroy(display.gameObject);
				else DestroyImmediate(display.gameObject);
			}
		}
	}
}
