/*
 * Press-and-hold radial chooser. Begin records the press time; Advance opens the wheel once the
 * hold lasts 0.2 s and then sums drag into an offset clamped to 145. Release returns 0 for a press
 * that never opened, -1 for a release inside the 28-unit dead zone, and otherwise a kind number.
 */
using UnityEngine;
namespace CallaDex.UI
{
    public sealed class SignalGesture
    {
        public const double HoldSeconds = .2; public const float DeadZone = 28f, Radius = 145f;
        double started;
        public bool Pressed { get; private set; }
        public bool Open { get; private set; }
        public Vector2 Offset { get; private set; }
        public bool Solo { get; set; }
        public int ChoiceCount { get { return Solo ? 5 : 8; } }
        /// <summary>
        /// Solo mode skips kind 4: indices 0,1,2 map to 1,2,3 and 3,4 map to 5,6. Otherwise the
        /// kinds run 1..8.
        /// </summary>
        public static int KindAt(bool solo, int index) { return solo ? (index < 3 ? index + 1 : index + 2) : index + 1; }
        /// <summary>
        /// The angle is measured clockwise from straight up, and half a sector is added so sector 0
        /// is centred on up. With 8 choices, offset (100, 0) gives 90°+22.5° = 112.5°, divided by
        /// 45 = 2.5, so sector 2.
        /// </summary>
        public int Selection { get { return Offset.magnitude < DeadZone ? -1 : Mathf.FloorToInt(Mathf.Repeat(Mathf.Atan2(Offset.x, Offset.y) * Mathf.Rad2Deg + 180f / ChoiceCount, 360f) / (360f / ChoiceCount)); } }
        public void Begin(double now) { Cancel(); Pressed = true; started = now; }
        public void Advance(double now, Vector2 delta)
        {
            if (!Pressed) return;
            if (!Open && now - started >= HoldSeconds) Open = true;
            if (Open) Offset = Vector2.ClampMagnitude(Offset + delta, Radius);
        }
        public int Release(double now)
        {
            if (!Pressed) return -1;
            // A zero-delta advance lets a hold that crossed the threshold only at release still
            // count as open.
            Advance(now, Vector2.zero);
            int result = Open ? (Selection < 0 ? -1 : KindAt(Solo, Selection)) : 0;
            Cancel(); return result;
        }
        public void Cancel() { Pressed = Open = false; Offset = Vector2.zero; }
    }
}
