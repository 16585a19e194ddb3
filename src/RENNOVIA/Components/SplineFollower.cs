/*
 * Moves a transform along a spline by distance rather than by percent. It steps a stored percent
 * in moveStep increments and sums the straight-line gaps between samples until the distance is
 * covered. Start seeds the percent and snaps the object to it. After that, the Unity callback
 * chosen by method calls AutoFollow, which passes a frame distance and the direction field to Move
 * and applies the result. Ping-pong reversals are written back through that ref direction.
 */
namespace RENNOVIA.Components
{
    using UnityEngine;

    public class SplineFollower : SplineUser
    {
        /// <summary>
        /// Decides what Move does when the percent reaches minTarget or maxTarget: stop, jump to
        /// the other end, or reverse.
        /// </summary>
        public enum Wrap { Default = 0, Loop, PingPong }
        public enum Method { Update, FixedUpdate, LateUpdate }

        public Wrap wrapMode;
        /// <summary>
        /// Sign of travel along the percent; ping-pong sets it to -1 or 1, and zero stops all
        /// movement.
        /// </summary>
        [Range(-1f, 1f)]
        public int direction = 1;
        [Range(0f, 1f)]
        public float minTarget;
        [Range(0f, 1f)]
        public float maxTarget = 1f;
        [Range(0f, 1f)]
        public float startPercent;
        /// <summary>
        /// When set, the start percent comes from projecting the current position onto the spline
        /// instead of from startPercent.
        /// </summary>
        public bool autoStartPoint;
        public bool applyMovement = true;
        public bool applyRotation = true;
        public bool applyScale;
        public Vector3 baseScale = Vector3.one;

        public bool autoFollow = true;
        public float followSpeed = 1f;
        public Method method;

        public SplineResult followResult { get { return currentResult; } set { } }
        /// <summary> A 2D offset to apply when moving. </summary>
        public Vector2 offset;

        private bool autoMoveStarted = false;
        private float currentPercent;
        private SplineResult currentResult;

        void Start()
        {
            // Fetch the spline on the game object.
            if (computer == null)
                computer = GetComponent<SplineComputer>();
            // Automatically move if desired.
            if (autoFollow && computer != null)
            {
                SetStartPercent();
                autoMoveStarted = true;
                // Places the object on its start point at once, before any update callback has
                // run.
                ApplyMove(computer.Evaluate(currentPercent, path));
            }
        }

        private void SetStartPercent()
        {
            if (autoStartPoint)
                currentPercent = computer.Project(transform.position, resolution);
            else currentPercent = startPercent;
        }

        void Update()
        {
            if (!autoFollow) return;
            if (method == Method.Update) AutoFollow();
        }

        void FixedUpdate()
        {
            if (!autoFollow) return;
            if (method == Method.FixedUpdate) AutoFollow();
        }

        void LateUpdate()
        {
            if (!autoFollow) return;
            if (method == Method.LateUpdate) AutoFollow();
        }

        /// <summary> Call this method to move the follower alongside the spline. Applies all the settings too.</summary>
        /// <param name="distance">How far to move in distance units.</param>
        public SplineResult Move(float distance, ref int dir)
        {
            // With no spline there is nothing to sample, so an origin result is returned and state
            // is left untouched.
            if (computer == null) return new SplineResult(Vector3.zero);
            if (!autoMoveStarted)
            {
                SetStartPercent();
                autoMoveStarted = true;
            }

            // Keep track of how far we've moved.
            float moved = 0f;
            SplineResult oldResult = new SplineResult(Vector3.zero);

            // Evaluate the spline and move along it.
            currentResult = computer.Evaluate(currentPercent, path);
            float odist = 0f;
            // Width of the min–max window, used by Loop to shift the percent by one lap. The clamp
            // after it pulls back a percent left outside the window by an earlier stop.
            float range = Mathf.Abs(maxTarget - minTarget);

            // Directly set the target percent in to the min / max target boundaries.
            currentPercent = Mathf.Clamp(currentPercent, minTarget, maxTarget);

            // Each pass adds one step's chord length. If distance is zero or less, or dir is zero,
            // nothing moves and currentResult comes back unchanged.
            while (moved < distance && dir != 0)
            {
                oldResult = currentResult;
                currentPercent += moveStep * dir;
                currentResult = computer.Evaluate(currentPercent, path);
                odist = Vector3.Distance(currentResult.position, oldResult.position);
                moved += odist;
                // Is this a last moment to stop?
                if (currentPercent <= minTarget || currentPercent >= maxTarget)
                {
                    // What's the wrap mode?
                    if (wrapMode == Wrap.Default) break;
                    // Loop or ping pong?
                    else if (wrapMode == Wrap.Loop)
                    {
                        Vector3 targetPoint = Vector3.zero;
                        if (dir > 0)
                        {
                            // Loop example: with min 0 and max 1, a forward step reaching 1.02
                            // becomes 0.02, and the gap from the min point to that sample counts
                            // as travelled.
                            currentPercent -= range;
                            targetPoint = computer.Evaluate(minTarget, path).position;
                        }
                        else
                        {
                            currentPercent += range;
                            targetPoint = computer.Evaluate(maxTarget, path).position;
                        }

                        // Evaluate again.
                        currentResult = computer.Evaluate(currentPercent, path);
                        float dst = Vector3.Distance(currentResult.position, targetPoint);
                        // odist also takes in the wrap gap, so the overshoot fraction below spans
                        // the whole last move.
                        odist += dst;
                        moved += dst;
                    }
                    else if (wrapMode == Wrap.PingPong)
                    {
                        Vector3 targetPoint = Vector3.zero;
                        if (dir > 0)
                        {
                            dir = -1;
                            // Sets the percent to exactly maxTarget and reverses, so the next step
                            // heads toward minTarget.
                            currentPercent -= (currentPercent - maxTarget);
                            targetPoint = computer.Evaluate(maxTarget, path).position;
                        }
                        else
                        {
                            dir = 1;
                            currentPercent = minTarget;
                            targetPoint = computer.Evaluate(minTarget, path).position;
                        }

                        // Evaluate again.
                        currentResult = computer.Evaluate(currentPercent, path);
                        float dst = Vector3.Distance(currentResult.position, targetPoint);
                        odist += dst;
                        moved += dst;
                    }
                }
            }
            // Ok we've moved too far, so we need to go back a little.
            float overMove = moved - distance;
            float osubPercent = 0f;
            // Fraction of the last step past the target. Example: distance 1.0, moved 1.3 and last
            // step 0.6 give 0.5, so the percent backs up half a moveStep and the result is the
            // midpoint of the last two samples.
            if (odist > 0f) osubPercent = overMove / odist;
            else osubPercent = 0f;
            // Go back the distance.
            currentPercent -= moveStep * dir * osubPercent;
            // Lerp everything.
            SplineResult result = SplineResult.Lerp(currentResult, oldResult, osubPercent);

            // Add the offset if needed.
            Vector3 offsetVec = Vector3.Cross(result.direction, result.normal);
            // Offset x runs sideways along the cross of tangent and normal, and offset y runs
            // along the normal; the stored percent is not offset.
            result.position += offsetVec * offset.x + result.normal * offset.y;

            return result;
        }

        void AutoFollow()
        {
            if (computer == null) return;
            // The frame distance is deltaTime times followSpeed, so followSpeed is in distance
            // units per second.
            SplineResult result = Move(Time.deltaTime * followSpeed, ref direction);
            ApplyMove(result);
        }

        void ApplyMove(SplineResult result)
        {
            if (applyMovement) transform.position = result.position;
            if (applyRotation) transform.rotation = Quaternion.LookRotation(result.direction, result.normal);
            // Scale is baseScale times the sample size, so a size of 2 doubles baseScale.
            if (applyScale) transform.localScale = baseScale * result.size;
        }
        
    }
}
