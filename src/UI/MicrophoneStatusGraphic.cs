/*
 * Draws a microphone glyph as one square quad whose texture swaps between an on image and an off
 * image; its sub-region, glow and tint are passed to a custom shader material. SetMuted and
 * SetSpeaking change the state, and RefreshMaterial pushes it to both the owned material and the
 * material actually rendered. Update repeats that each frame only while speaking, so the glow
 * pulses. The material is created on first need and destroyed with the component.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CallaDex.UI
{
    /// <summary>
    /// Draws the microphone on/off glyph for nameplates. It is deliberately a custom Graphic so
    /// every client uses the same icon without depending on notation fonts or mutating a shared
    /// tutorial/tooltip material.
    /// </summary>
    [RequireComponent(typeof(CanvasRenderer))]
    public sealed class MicrophoneStatusGraphic : MaskableGraphic
    {
        bool muted, speaking;
        Texture2D onTexture, offTexture;
        Material iconMaterial;
        bool plainIcon;
        Color plainColor = Color.white;
        public void ConfigurePlainIcon(Color tint)
        {
            plainIcon = true;
            plainColor = tint;
            EnsureMaterial();
            RefreshMaterial();
        }

        public bool IsMuted { get { return muted; } }
        public bool IsSpeaking { get { return speaking && !muted; } }
        /// <summary>
        /// Chosen by the muted state, loaded from Resources once per texture and then cached.
        /// </summary>
        public override Texture mainTexture
        {
            get
            {
                if (!muted)
                    return onTexture != null ? onTexture
                        : (onTexture = Resources.Load<Texture2D>("UI/NameplateMicOn"));
                return offTexture != null ? offTexture
                    : (offTexture = Resources.Load<Texture2D>("UI/NameplateMicOff"));
            }
        }

        /// <summary>Source UV for the optically fitted open/closed capsule-plus-stand glyph.</summary>
        public static Vector4 SourceRect(bool isMuted)
        {
            // Returns x, y, width and height in units of 1254. Unmuted: centroidY = 977 / 0.72 ≈
            // 1356.94, equal to width, so the result is about (-0.042, -0.051, 1.082, 1.082).
            float centroidY = (isMuted ? 930f : 977f) / 0.72f;
            float width = 1356.9443f * (isMuted ? 0.9005848f : 1f), cx = isMuted ? 627f : 626f,
                  height = isMuted ? 155f : 126f;
            return new Vector4((cx - width * 0.5f) / 1254f,
                (height - centroidY * 0.14f) / 1254f, width / 1254f, centroidY / 1254f);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            EnsureMaterial();
        }

        void EnsureMaterial()
        {
            // Nothing happens if the material already exists or the shader fails to load, and the
            // default material stays in use; HideAndDontSave keeps this runtime copy out of saved
            // scenes.
            if (iconMaterial != null) return;
            Shader shader = Resources.Load<Shader>("UI/NameplateMicrophone");
            if (shader == null) return;
            iconMaterial = new Material(shader)
            {
                name = "Nameplate microphone", hideFlags = HideFlags.HideAndDontSave
            };
            this.material = iconMaterial;
            RefreshMaterial();
        }

        public void SetMuted(bool value)
        {
            // Muting also clears speaking; the material is marked dirty because mainTexture
            // depends on muted.
            EnsureMaterial(); if (muted == value) return;
            muted = value; if (muted) speaking = false;
            SetMaterialDirty(); RefreshMaterial();
        }

        public void SetSpeaking(bool value)
        {
            EnsureMaterial(); value &= !muted;
            if (speaking == value) return;
            speaking = value; RefreshMaterial();
        }

        void Update()
        {
            // The glow material changes only while the player is speaking.
            if (IsSpeaking) RefreshMaterial();
        }

        void RefreshMaterial()
        {
            if (iconMaterial == null) return;
            // While speaking, the glow oscillates between .64 and 1.0 with a period of about 1.57
            // s; otherwise it is 0.
            float glow = IsSpeaking ? .82f + .18f * Mathf.Sin(Time.unscaledTime * 4f) : 0;
            iconMaterial.SetVector("_SourceRect", SourceRect(muted));
            iconMaterial.SetFloat("_Glow", glow);
            iconMaterial.SetFloat("_PlainIcon", plainIcon ? 1 : 0);
            iconMaterial.SetColor("_IconColor", plainColor);
            // materialForRendering differs when a modifier such as a Mask substitutes its own
            // material, so the same values are written there too.
            Material rendered = materialForRendering;
            if (rendered != iconMaterial)
            {
                rendered.SetVector("_SourceRect", SourceRect(muted));
                rendered.SetFloat("_Glow", glow);
                rendered.SetFloat("_PlainIcon", plainIcon ? 1 : 0);
                rendered.SetColor("_IconColor", plainColor);
            }
        }

        protected override void OnDisable()
        {
            speaking = false;
            RefreshMaterial();
            base.OnDisable();
        }

        protected override void OnDestroy()
        {
            if (iconMaterial != null)
            {
                // DestroyImmediate is needed outside play mode, where Destroy is not permitted.
                if (Application.isPlaying) Destroy(iconMaterial);
                else DestroyImmediate(iconMaterial);
                iconMaterial = null;
            }
            base.OnDestroy();
        }

        protected override void OnPopulateMesh(VertexHelper mesh)
        {
            mesh.Clear();
            Rect r = GetPixelAdjustedRect();
            // Fits a centred square with side min(width, height): a 40 by 30 rect gives a 30 by 30
            // quad with UVs 0 to 1.
            float s = Mathf.Min(r.width, r.height);
            Vector2 c = r.center - Vector2.one * s * .5f;
            mesh.AddVert(c, color, Vector2.zero);
            mesh.AddVert(c + new Vector2(0, s), color, Vector2.up);
            mesh.AddVert(c + Vector2.one * s, color, Vector2.one);
            mesh.AddVert(c + new Vector2(s, 0), color, Vector2.right);
            mesh.AddTriangle(0, 1, 2);
            mesh.AddTriangle(2, 3, 0);
        }
    }
}
