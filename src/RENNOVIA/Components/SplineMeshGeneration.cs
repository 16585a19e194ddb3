/*
 * Keeps a spline mesh component linked to a SplineComputer, a MeshFilter and a MeshRenderer on its
 * GameObject, and adds any of them that are missing. Each frame it compares the current settings
 * with cached copies to decide what must change. Width and color changes raise the update flag.
 * Resolution, progress, offset, and the spline's type, precision or closed state raise the rebuild
 * flag. The kept fraction is forwardProgress minus clipFrom, and clipFrom is one minus
 * backwardProgress.
 */
namespace RENNOVIA.Components {
    using System.Threading;
    using UnityEngine;

    public class SplineMeshGeneration : SplineUser {
        /// <summary>
        /// The Range attribute limits only the Inspector slider, so values set from code are not
        /// clamped here.
        /// </summary>
        [Range(0f, 1f)]
        public float forwardProgress = 1f;
        [Range(0f, 1f)]
        public float backwardProgress = 1f;

        public float width = 1f;
        public Color color = Color.white;
        public Vector3 offset = Vector3.zero;
        public bool multithreaded;

        protected MeshFilter filter;
        protected Thread mainThread;
        protected MeshRenderer meshRenderer;
        protected Thread buildThread;
        protected bool holdThread;
        protected bool rebuild;
        protected bool update;
        /// <summary>
        /// Cached copies of the last settings seen; Update compares against them to detect changes
        /// between frames.
        /// </summary>
        protected float lastWidth;
        protected float lastResolution;
        protected bool lastFlipped;
        protected bool lastDoubleSided;
        protected float lastFwdProgress;
        protected float lastBkwProgress;
        protected Vector3 lastOffset;
        protected float lastPrecision;
        protected bool lastClosed;
        protected Color lastColor = Color.white;
        protected Spline.SplineType lastType = Spline.SplineType.Bezier;

        protected TS_Mesh tsMesh = new TS_Mesh();
        protected MeshGenUtility meshUtility = new MeshGenUtility();

        [HideInInspector]
        public Mesh mesh;

        /// <summary>
        /// Example: forwardProgress 0.8 and backwardProgress 0.9 give 0.8 - 0.1 = 0.7.
        /// </summary>
        public float trimmedPercent {
            get { return forwardProgress - (1f - backwardProgress); }
            set { }
        }

        public int trimmedIterations {
            get {
                // Precision 0.9 gives 1 / 0.1 = 10 samples per point. With 4 points,
                // trimmedPercent 0.7 and resolution 1, the result is CeilToInt(28) + 1 = 29.
                var samplesPerPoint = 1 / (1f - computer.spline.precision);
                var sampleCount = samplesPerPoint * computer.spline.points.Length;
                return Mathf.CeilToInt(sampleCount * trimmedPercent * resolution) + 1;
            }
            set { }
        }

        public float clipFrom {
            get { return 1f - backwardProgress; }
            set { }
        }

        /// <summary>
        /// True only when the flag is set, the game runs as a player or in Play Mode, and more than
        /// one processor is available.
        /// </summary>
        protected bool useMultithread {
            get {
                return multithreaded && (!Application.isEditor || Application.isPlaying) && SystemInfo.processorCount > 1;
            }
            set { }
        }

        public override void Awake() {
            base.Awake();
            SetupComponents();
            // Recorded after setup, so later code can tell whether it runs on the thread that
            // called Awake.
            mainThread = Thread.CurrentThread;
        }

        void OnEnable() {
            SetupComponents();
        }

        // The build thread runs only while it is the current one, so disabling or destroying ends it
        void OnDisable() {
            buildThread = null;
        }

        protected void SetupComponents() {
            if (computer == null)
                computer = GetComponent<SplineComputer>();
            if (computer == null)
                computer = gameObject.AddComponent<SplineComputer>();

            // Once either component is cached, the lookups are skipped, so OnEnable after Awake
            // does no further searches for them.
            if (filter != null || meshRenderer != null) return;

            if (filter == null)
                filter = GetComponent<MeshFilter>();
            if (meshRenderer == null)
                meshRenderer = GetComponent<MeshRenderer>();
            if (filter == null)
                filter = gameObject.AddComponent<MeshFilter>();
            if (meshRenderer == null)
                meshRenderer = gameObject.AddComponent<MeshRenderer>();
        }

        protected void Update() {
            // Both flags are cleared first, so they report only the changes found in this frame.
            rebuild = false;
            update = false;

            // lastWidth starts at 0, so the default width of 1 raises update on the first frame.
            if (lastWidth != width) {
                lastWidth = width; update = true;
            }
            if (lastResolution != resolution) {
                lastResolution = resolution; rebuild = true;
            }
            if (lastFwdProgress != forwardProgress) {
                lastFwdProgress = forwardProgress; rebuild = true;
            }
            if (lastType != computer.spline.type) {
                lastType = computer.spline.type; rebuild = true;
            }
            if (lastPrecision != computer.spline.precision) {
                lastPrecision = computer.spline.precision; rebuild = true;
            }
            if (lastClosed != computer.spline.closed) {
                lastClosed = computer.spline.closed; rebuild = true;
            }
            if (lastBkwProgress != backwardProgress) {
                lastBkwProgress = backwardProgress; rebuild = true;
            }
            if (lastOffset != offset) {
                lastOffset = offset; rebuild = true;
            }
            if (lastColor != color) {
                lastColor = color; update = true;
            }
        }
    }
}
