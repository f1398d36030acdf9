/*
 * Animates transforms and renderers over time. An ActionTransformTarget says what can change, and
 * an ActionBase subclass turns a share of elapsed time into a change of that target. RunAction
 * hands an action to ActionRunner. The runner starts the action at once, which reads its start
 * values, and then steps every running action by Time.deltaTime each frame. ActionSequence chains
 * actions and passes time left over by one child to the next. ActionEase wraps one action and
 * remaps its share. Animations builds the flip-in effects from these pieces.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Alpha
{
    /// <summary>
    /// What an action changes: the position and scale of a transform. Colour and visibility belong
    /// to the targets that draw something.
    /// </summary>
    public class ActionTransformTarget
    {
        private readonly Transform _transform;
        /// <summary>
        /// When true, Position uses localPosition instead of world position. Scale always uses
        /// localScale, whatever this flag says.
        /// </summary>
        private readonly bool _local;

        public ActionTransformTarget(Transform t, bool local)
        {
            _transform = t;
            _local = local;
        }

        public Transform Transform
        {
            get { return _transform; }
        }

        public virtual Vector3 Position
        {
            get { return _local ? _transform.localPosition : _transform.position; }
            set
            {
                if (_local)
                    _transform.localPosition = value;
                else
                    _transform.position = value;
            }
        }

        public virtual Vector3 Scale
        {
            get { return _transform.localScale; }
            set { _transform.localScale = value; }
        }

        /// <summary>
        /// A plain transform target has no colour: reads give white and writes are dropped, so
        /// ActionColorTo on it changes nothing visible.
        /// </summary>
        public virtual Color Color
        {
            get { return Color.white; }
            set { }
        }

        /// <summary>
        /// Here Visible switches the whole GameObject, which also deactivates its children. The
        /// renderer subclass only stops drawing.
        /// </summary>
        public virtual bool Visible
        {
            get { return _transform.gameObject.activeSelf; }
            set { _transform.gameObject.SetActive(value); }
        }

        /// <summary>
        /// The action is started right away, so it reads its start values from this target now, not
        /// on the next frame.
        /// </summary>
        public void RunAction(ActionBase action)
        {
            ActionRunner.Run(this, action);
        }
    }

    public class ActionMeshRendererTarget : ActionTransformTarget
    {
        private readonly MeshRenderer _renderer;

        public ActionMeshRendererTarget(MeshRenderer renderer, bool local)
            : base(renderer.transform, local)
        {
            _renderer = renderer;
        }

        public override Color Color
        {
            // Reading Renderer.material makes Unity give this renderer its own material instance,
            // so the new colour does not reach other renderers that share the material.
            get { return _renderer.material.color; }
            set { _renderer.material.color = value; }
        }

        public override bool Visible
        {
            get { return _renderer.enabled; }
            set { _renderer.enabled = value; }
        }
    }

    /// <summary>
    /// A change of a target over Duration seconds; Update gets the share of the time passed, 0 to 1.
    /// </summary>
    public abstract class ActionBase
    {
        /// <summary>
        /// Start sets Target, and subclass constructors set Duration.
        /// </summary>
        internal ActionTransformTarget Target;
        internal float Duration;
        private float _elapsed;
        private bool _done;

        public virtual bool IsDone
        {
            get { return _done; }
        }

        /// <summary>
        /// Start resets the elapsed time and the done flag, so an action object can be started
        /// again. Subclasses call this first and then capture their start values.
        /// </summary>
        public virtual void Start(ActionTransformTarget target)
        {
            Target = target;
            _elapsed = 0;
            _done = false;
        }

        /// <summary>
        /// Returns the part of dt left over once the action is done.
        /// </summary>
        public virtual float Step(float dt)
        {
            // For example, with Duration 0.5, elapsed 0.4 and dt 0.3, left is 0.1. The action
            // completes and returns 0.2. With dt 0.05 instead, elapsed becomes 0.45 and Update
            // gets 0.9. With a zero Duration, left is 0 and a non-negative dt goes straight to the
            // completion branch, so no division by zero happens.
            float left = Duration - _elapsed;
            if (dt < left)
            {
                _elapsed += dt;
                Update(_elapsed / Duration);
                return 0;
            }
            _elapsed = Duration;
            _done = true;
            // The final Update(1) lands exactly on the end value, however the frame times fell.
            Update(1);
            return dt - left;
        }

        public abstract void Update(float t);
    }

    public class ActionSequence : ActionBase
    {
        private readonly ActionBase[] _actions;
        private int _current;

        public ActionSequence(params ActionBase[] actions)
        {
            _actions = actions;
        }

        /// <summary>
        /// Only the child index counts here, not the base done flag. An empty sequence is done from
        /// the start.
        /// </summary>
        public override bool IsDone
        {
            get { return _current >= _actions.Length; }
        }

        public override void Start(ActionTransformTarget target)
        {
            base.Start(target);
            // Only the first child is started now. Each later child starts when its predecessor
            // finishes, so it reads the values the earlier children left. For example, ScaleTo
            // reads the scale a previous action set.
            _current = 0;
            if (_actions.Length > 0)
                _actions[0].Start(target);
        }

        public override float Step(float dt)
        {
            // Leftover time flows on within one call. With a 0.1 s delay followed by a 0.1 s
            // ScaleTo and dt 0.15, the delay returns 0.05, and ScaleTo is started and stepped to
            // share 0.5 in the same frame. Zero-length children such as ActionCallFunc complete in
            // the same pass.
            while (_current < _actions.Length)
            {
                dt = _actions[_current].Step(dt);
                if (!_actions[_current].IsDone)
                    return 0;
                _current++;
                if (_current < _actions.Length)
                    _actions[_current].Start(Target);
            }
            return dt;
        }

        /// <summary>
        /// The sequence's own share is not used. An ActionEase wrapping a sequence would only reach
        /// this empty method.
        /// </summary>
        public override void Update(float t)
        {
        }
    }

    public class ActionDelay : ActionBase
    {
        public ActionDelay(float duration)
        {
            Duration = duration;
        }

        public override void Update(float t)
        {
        }
    }

    /// <summary>
    /// Duration stays 0, so the first Step goes straight to Update(1) and completes: the function
    /// runs exactly once.
    /// </summary>
    public class ActionCallFunc : ActionBase
    {
        private readonly System.Action<ActionTransformTarget> _func;

        public ActionCallFunc(System.Action<ActionTransformTarget> func)
        {
            _func = func;
        }

        public override void Update(float t)
        {
            if (_func != null)
                _func(Target);
        }
    }

    public class ActionPositionBy : ActionBase
    {
        private readonly Vector3 _delta;
        private Vector3 _from;

        public ActionPositionBy(Vector3 delta, float duration)
        {
            _delta = delta;
            Duration = duration;
        }

        public override void Start(ActionTransformTarget target)
        {
            base.Start(target);
            // The start position is read at Start, so the move is relative to where the target is
            // when this action begins.
            _from = target.Position;
        }

        public override void Update(float t)
        {
            // For example, from (0,0,0) with delta (100,0,0) at t 0.25, the position is (25,0,0).
            Target.Position = _from + _delta * t;
        }
    }

    public class ActionScaleTo : ActionBase
    {
        private readonly Vector3 _to;
        private Vector3 _from;

        public ActionScaleTo(Vector3 scale, float duration)
        {
            _to = scale;
            Duration = duration;
        }

        public override void Start(ActionTransformTarget target)
        {
            base.Start(target);
            _from = target.Scale;
        }

        public override void Update(float t)
        {
            // For example, from (1,0,1) to (1,1,1) at t 0.5, the scale is (1,0.5,1). The vector
            // arithmetic does not clamp t.
            Target.Scale = _from + (_to - _from) * t;
        }
    }

    public class ActionColorTo : ActionBase
    {
        private readonly Color _to;
        private Color _from;

        public ActionColorTo(Color color, float duration)
        {
            _to = color;
            Duration = duration;
        }

        public override void Start(ActionTransformTarget target)
        {
            base.Start(target);
            _from = target.Color;
        }

        public override void Update(float t)
        {
            // Color.Lerp clamps t to 0..1, so the colour never goes past its goal.
            Target.Color = Color.Lerp(_from, _to, t);
        }
    }

    /// <summary>
    /// Runs the inner action on an eased share of the time.
    /// </summary>
    public abstract class ActionEase : ActionBase
    {
        private readonly ActionBase _inner;

        protected ActionEase(ActionBase inner)
        {
            _inner = inner;
            // Duration is copied now, so the inner action must be fully built before it is
            // wrapped. Only the ease's own Step runs; the inner Step is never called, so the inner
            // IsDone stays false.
            Duration = inner.Duration;
        }

        public override void Start(ActionTransformTarget target)
        {
            base.Start(target);
            // The inner action captures its start values here.
            _inner.Start(target);
        }

        public override void Update(float t)
        {
            _inner.Update(Ease(t));
        }

        protected abstract float Ease(float t);
    }

    public class ActionEaseExponentialOut : ActionEase
    {
        public ActionEaseExponentialOut(ActionBase inner) : base(inner)
        {
        }

        protected override float Ease(float t)
        {
            // At t 0.5 this gives 1 - 2^-5 = 0.96875. The formula would give only 1 - 2^-10 at t
            // 1, so t 1 returns exactly 1.
            return t >= 1 ? 1 : 1 - Mathf.Pow(2, -10 * t);
        }
    }

    public class ActionEaseBounceOut : ActionEase
    {
        public ActionEaseBounceOut(ActionBase inner) : base(inner)
        {
        }

        protected override float Ease(float t)
        {
            // Four parabolas meet 1 at t 1. For example, t 0.5 falls in the second branch: 0.5 -
            // 1.5/2.75 ≈ -0.04545, squared times 7.5625 is 0.015625, and plus 0.75 gives 0.765625.
            // At t 1, the last branch gives 0.015625 + 0.984375 = 1.
            if (t < 1 / 2.75f)
                return 7.5625f * t * t;
            if (t < 2 / 2.75f)
            {
                t -= 1.5f / 2.75f;
                return 7.5625f * t * t + 0.75f;
            }
            if (t < 2.5f / 2.75f)
            {
                t -= 2.25f / 2.75f;
                return 7.5625f * t * t + 0.9375f;
            }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }
    }

    /// <summary>
    /// Plays the running actions each frame until they are done or their target is destroyed.
    /// </summary>
    public class ActionRunner : MonoBehaviour
    {
        /// <summary>
        /// The runner is created by the first Run and kept across level loads by DontDestroyOnLoad.
        /// </summary>
        private static ActionRunner _instance;
        private readonly List<ActionBase> _running = new List<ActionBase>();

        public static void Run(ActionTransformTarget target, ActionBase action)
        {
            if (_instance == null)
            {
                _instance = new GameObject("ActionRunner").AddComponent<ActionRunner>();
                DontDestroyOnLoad(_instance.gameObject);
            }
            // Start runs before the action is added, so start values are taken at call time. The
            // first Step comes on the runner's next Update.
            action.Start(target);
            _instance._running.Add(action);
        }

        /// <summary>
        /// Removed actions are not finished: the target keeps its partial values, and a trailing
        /// ActionCallFunc never runs.
        /// </summary>
        public static void StopAll(Transform transform)
        {
            if (_instance != null)
                _instance._running.RemoveAll(action => action.Target.Transform == transform);
        }

        private void Update()
        {
            // A copy is iterated because a step can call Run or StopAll, for example through
            // ActionCallFunc, and so change _running. The Contains check skips actions that were
            // removed during this pass.
            foreach (ActionBase action in _running.ToArray())
            {
                if (!_running.Contains(action))
                    continue;
                // Unity's == makes a destroyed Transform equal null, so actions on destroyed
                // objects are dropped instead of touching them.
                if (action.Target.Transform == null)
                {
                    _running.Remove(action);
                    continue;
                }
                action.Step(Time.deltaTime);
                if (action.IsDone)
                    _running.Remove(action);
            }
        }
    }

    public static class Animations
    {
        private const float FLIP_TIME = 0.1f;

        // Unfolds the control from zero width after the delay.
        public static void HorizontalFlipIn(KGUI control, float delay, System.Action onDone)
        {
            FlipIn(new ActionTransformTarget(control.transform, true), new Vector3(0, 1, 1), delay, onDone);
        }

        // Unfolds the target from zero height after the delay.
        public static void VerticalFlipIn(ActionTransformTarget target, float delay, System.Action onDone)
        {
            FlipIn(target, new Vector3(1, 0, 1), delay, onDone);
        }

        private static void FlipIn(ActionTransformTarget target, Vector3 folded, float delay, System.Action onDone)
        {
            // The scale at call time is taken as the unfolded size. For example, (2,2,1) folded
            // with (0,1,1) becomes (0,2,1) at once. It stays collapsed through the delay and then
            // eases back to (2,2,1) over FLIP_TIME seconds.
            Vector3 scale = target.Scale;
            target.Scale = Vector3.Scale(scale, folded);
            target.RunAction(new ActionSequence(
                new ActionDelay(delay),
                new ActionEaseExponentialOut(new ActionScaleTo(scale, FLIP_TIME)),
                new ActionCallFunc(t =>
                {
                    if (onDone != null)
                        onDone();
                })));
        }
    }
}
