/*
 * Applies a per-scene sun, skybox and fog look each time the active scene changes, and once on
 * enable for the scene already active. The scene name is parsed into a SceneId, matched against
 * the serialized entries to find a profile, and that profile's settings are pushed onto a
 * directional light, an optional lens flare on that light, a per-source copy of the skybox
 * material, and linear fog in RenderSettings. Nothing is applied when the linked CinematicLook has
 * the look switched off, when the name does not parse, or when no entry matches.
 */
using System.Collections.Generic;
using CallaDex.Core;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;

namespace CallaDex.Stage
{
    // 스테이지 씬별 «하늘의 해·하늘·안개» 룩.
    //
    // 하늘: 연결한 원본 재질을 절대 직접 고치지 않고 인스턴스를 넣는다.
    [DisallowMultipleComponent]
    public sealed class StageLook : MonoBehaviour
    {
        // 디렉셔널 광원을 정면 반대편으로 물려 두는 거리.
        public const float SunFlareDistance = 5000f;
        // 렌즈 플레어 가림 검사 오프셋.
        public const float SunFlareOcclusionOffset = 10f;

        [Header("연결 — 빌더가 채운다")]
        [SerializeField] private Entry[] entries = System.Array.Empty<Entry>();

        [Tooltip("전체 룩 끄기 체크박스를 따른다. 비우면 같은 오브젝트에서 찾는다.")]
        [SerializeField] private CinematicLook look;

        [Tooltip("하늘의 해 (S15P21A603-709). 스테이지 태양광에 데이터 드리븐 렌즈 플레어로 붙인다. 비우면 해 없이 간다.")]
        [SerializeField] private LensFlareDataSRP sunFlare;

        /// <summary>
        /// Linear search where the first entry with the id wins. A null list or no match gives
        /// null, which ApplyToScene treats as nothing to apply.
        /// </summary>
        public static StageLookProfile Resolve(IReadOnlyList<Entry> entries, SceneId sceneId)
        {
            if (entries == null)
                return null;
            for (int i = 0; i < entries.Count; i++)
            {
                if (entries[i].sceneId == sceneId)
                    return entries[i].profile;
            }
            return null;
        }

        public static void ApplySun(in StageLookSettings settings, Light sun)
        {
            if (sun == null)
                return;
            // Sets only rotation, colour and intensity; position is left to EnsureSunFlare.
            sun.transform.rotation = Quaternion.Euler(settings.sunEuler);
            sun.color = settings.sunColor;
            sun.intensity = settings.sunIntensity;
        }

        // 스테이지 태양광에 해를 켠다. 이미 붙어 있으면 false(새로 붙였으면 true).
        public static bool EnsureSunFlare(Light sun, LensFlareDataSRP data)
        {
            if (sun == null || data == null)
                return false;
            var lensFlare = sun.GetComponent<LensFlareComponentSRP>();
            bool added = lensFlare == null;
            if (added)
                lensFlare = sun.gameObject.AddComponent<LensFlareComponentSRP>();
            // Moves the light far back along its own forward axis. A light facing straight down,
            // for example, ends up 5000 units above the origin, so the flare appears where the sun
            // sits in the sky. This also runs when the component already existed.
            sun.transform.position = -sun.transform.forward * SunFlareDistance;
            lensFlare.lensFlareData = data;
            lensFlare.intensity = 1f;
            lensFlare.scale = 1f;
            lensFlare.attenuationByLightShape = false;
            // A flat curve at 1 from 0 to 1 keeps the flare at full strength anywhere on screen.
            lensFlare.radialScreenAttenuationCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 1f));
            // With occlusion on, geometry in front of the sun hides the flare; with allowOffScreen
            // off, the flare is dropped once the sun leaves the screen.
            lensFlare.useOcclusion = true;
            lensFlare.occlusionRadius = 0.15f;
            lensFlare.sampleCount = 32;
            lensFlare.occlusionOffset = SunFlareOcclusionOffset;
            lensFlare.allowOffScreen = false;
            lensFlare.enabled = true;
            return added;
        }

        public static void DisableSunFlare(Light sun)
        {
            if (sun == null)
                return;
            // Only disabled, never removed, so a later EnsureSunFlare reuses the component and
            // returns false.
            var lensFlare = sun.GetComponent<LensFlareComponentSRP>();
            if (lensFlare != null)
                lensFlare.enabled = false;
        }

        // 원본은 건드리지 않고 값만 맞춘 인스턴스에서 돌린다. 원하던 속성만 바꾼다.
        public static void ApplySkybox(in StageLookSettings settings, Material instance)
        {
            if (instance == null)
                return;
            // Each property is set only if the shader has it, so skyboxes with different property
            // sets all work. _TintColor is preferred over _Tint when both exist.
            if (instance.HasProperty("_Exposure"))
                instance.SetFloat("_Exposure", settings.skyboxExposure);
            if (instance.HasProperty("_TintColor"))
                instance.SetColor("_TintColor", settings.skyboxTint);
            else if (instance.HasProperty("_Tint"))
                instance.SetColor("_Tint", settings.skyboxTint);
            if (instance.HasProperty("_Rotation"))
                instance.SetFloat("_Rotation", settings.skyboxRotation);
        }

        private void OnEnable()
        {
            if (look == null)
                look = GetComponent<CinematicLook>();
            SceneManager.activeSceneChanged += HandleActiveSceneChanged;
            // Applies to the current scene right away, because activeSceneChanged reports only
            // later switches.
            ApplyToScene(SceneManager.GetActiveScene());
        }

        private void OnDisable()
        {
            SceneManager.activeSceneChanged -= HandleActiveSceneChanged;
        }

        private void OnDestroy()
        {
            // Destroys only the copies made by GetSkyboxInstance; the source materials are never
            // destroyed.
            foreach (var material in skyboxInstances.Values)
                Destroy(material);
            skyboxInstances.Clear();
        }

        private void HandleActiveSceneChanged(Scene previous, Scene next)
        {
            ApplyToScene(next);
        }

        private void ApplyToScene(Scene scene)
        {
            // A missing CinematicLook does not block the look from being applied.
            if (look != null && !look.IsLookEnabled)
                return;
            if (!SceneFlowManager.TryParseSceneId(scene.name, out var id))
                return;
            var profile = Resolve(entries, id);
            if (profile == null)
                return;
            var s = profile.Settings;

            var sun = FindDirectionalLight();
            if (sun != null)
            {
                ApplySun(in s, sun);
                RenderSettings.sun = sun;
                if (s.showSunFlare)
                    EnsureSunFlare(sun, sunFlare);
                else
                    DisableSunFlare(sun);
            }

            if (s.skyboxSource != null)
            {
                var instance = GetSkyboxInstance(s.skyboxSource);
                ApplySkybox(in s, instance);
                RenderSettings.skybox = instance;
                // Refreshes environment lighting so it follows the newly assigned skybox.
                DynamicGI.UpdateEnvironment();
            }

            // 안개는 거리에 따라 짙어진다.
            RenderSettings.fog = true;
            // Linear fog starts at fogStart and reaches full fogColor at fogEnd.
            RenderSettings.fogMode = FogMode.Linear;
            RenderSettings.fogColor = s.fogColor;
            RenderSettings.fogStartDistance = s.fogStart;
            RenderSettings.fogEndDistance = s.fogEnd;
        }

        private Material GetSkyboxInstance(Material source)
        {
            // A cached copy is rebuilt if it has been destroyed, since a destroyed Unity object
            // compares equal to null. The copy starts from the source's current values, and
            // ApplySkybox then overrides at most three properties.
            if (!skyboxInstances.TryGetValue(source, out var instance) || instance == null)
            {
                instance = new Material(source) { name = source.name + " (StageLook)" };
                skyboxInstances[source] = instance;
            }

            return instance;
        }

        private static Light FindDirectionalLight()
        {
            // Inactive objects are skipped. With no sort order, which directional light is picked
            // when several exist is not defined.
            foreach (var each in Object.FindObjectsByType<Light>(FindObjectsInactive.Exclude, FindObjectsSortMode.None))
            {
                if (each.type == LightType.Directional)
                    return each;
            }

            return null;
        }

        // 스테이지 id ↔ 프로필. 빌더가 채운 것.
        [System.Serializable]
        public struct Entry
        {
            public SceneId sceneId;
            public StageLookProfile profile;
        }

        /// <summary>
        /// Maps each source skybox material to its per-component copy, shared by GetSkyboxInstance
        /// and OnDestroy.
        /// </summary>
        private readonly Dictionary<Material, Material> skyboxInstances = new Dictionary<Material, Material>();
    }
}
