// Stand-in for the Unity engine's legacy Animation component, AnimationState and AnimationClip: keeps state, draws nothing.
// A state's time advances with Time.time * speed while it plays; a clip's curves are applied to transforms on Sample.
// Clips are art: a state asked for by a name that no clip was added under gets a blank clip (1 s long).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimationBlendMode { Blend = 0, Additive = 1 }
    public enum AnimationCullingType { AlwaysAnimate = 0, BasedOnRenderers = 1, BasedOnClipBounds = 2, BasedOnUserBounds = 3 }

    public sealed class AnimationClip : Object
    {
        private readonly List<(string path, Type type, string property, AnimationCurve curve)> _curves = new List<(string, Type, string, AnimationCurve)>();
        public WrapMode wrapMode { get; set; }

        // The last key of its curves; a clip without curves (an art placeholder) lasts 1 s.
        public float length
        {
            get
            {
                if (_curves.Count == 0) return 1f;
                float l = 0f;
                foreach (var c in _curves) { Keyframe[] k = c.curve.keys; if (k.Length > 0) l = Mathf.Max(l, k[k.Length - 1].time); }
                return l;
            }
        }

        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            _curves.RemoveAll(c => c.path == relativePath && c.type == type && c.property == propertyName);
            if (curve != null) _curves.Add((relativePath, type, propertyName, curve));
        }

        // Writes each curve's value at time t into the property it names ("localScale.x", "localPosition.y", ...).
        internal void Apply(Transform root, float t)
        {
            foreach (var c in _curves)
            {
                Transform tr = string.IsNullOrEmpty(c.path) ? root : root.Find(c.path);
                object target = tr == null ? null : c.type == typeof(Transform) ? tr : (object)tr.GetComponent(c.type);
                if (target == null) continue;
                string[] parts = c.property.Split('.');
                var prop = target.GetType().GetProperty(parts[0]);
                if (prop == null) continue;
                float v = c.curve.Evaluate(t);
                if (parts.Length == 1) { prop.SetValue(target, v); continue; }
                object boxed = prop.GetValue(target);
                var field = boxed.GetType().GetField(parts[1]);
                if (field == null) continue;
                field.SetValue(boxed, v);
                prop.SetValue(target, boxed);
            }
        }
    }

    public sealed class AnimationState : TrackedReference
    {
        private float _time, _stamp, _speed = 1f;
        private bool _enabled;
        internal readonly List<Transform> mixingTransforms = new List<Transform>();
        internal Animation owner;

        public string name { get; set; }
        public AnimationClip clip { get; internal set; }
        public float weight { get; set; } = 1f;
        public int layer { get; set; }
        public AnimationBlendMode blendMode { get; set; }
        public WrapMode wrapMode { get; set; }
        public float length => clip != null ? clip.length : 0f;
        public float speed { get => _speed; set { Advance(); _speed = value; } }
        public bool enabled { get { Advance(); return _enabled; } set { Advance(); _enabled = value; } }
        public float time { get { Advance(); return _time; } set { Advance(); _time = value; } }
        public float normalizedTime
        {
            get { float l = length; return l > 0f ? time / l : 0f; }
            set { time = value * length; }
        }

        internal AnimationState CopyFor(Animation to)
        {
            return new AnimationState { owner = to, name = name, clip = clip, weight = weight, layer = layer, blendMode = blendMode,
                wrapMode = wrapMode, _speed = _speed, _time = time, _enabled = _enabled, _stamp = _stamp };
        }

        public void AddMixingTransform(Transform mix) { AddMixingTransform(mix, true); }
        /// <summary>
        /// The recursive flag is ignored, and Sample writes every curve whatever mixing transforms
        /// are listed; in Unity, mixing transforms limit the state to those transforms, and to
        /// their children too when recursive.
        /// </summary>
        public void AddMixingTransform(Transform mix, bool recursive) { if (mix != null && !mixingTransforms.Contains(mix)) mixingTransforms.Add(mix); }

        internal WrapMode EffectiveWrap
        {
            get
            {
                if (wrapMode != WrapMode.Default) return wrapMode;
                if (clip != null && clip.wrapMode != WrapMode.Default) return clip.wrapMode;
                return owner != null ? owner.wrapMode : WrapMode.Default;
            }
        }

        // Brings the time up to Time.time; a state that neither loops nor clamps forever stops and rewinds at its end.
        private void Advance()
        {
            float now = Time.time;
            if (_enabled)
            {
                _time += (now - _stamp) * _speed;
                WrapMode w = EffectiveWrap;
                float l = length;
                bool pastEnd = _speed >= 0f ? _time >= l : _time <= 0f;
                if (pastEnd && w != WrapMode.Loop && w != WrapMode.PingPong)
                {
                    if (w == WrapMode.ClampForever) _time = _speed >= 0f ? l : 0f;
                    else { _enabled = false; _time = 0f; }
                }
            }
            _stamp = now;
        }

        // The time to sample the clip at, wrapped into [0, length].
        internal float SampleTime
        {
            get
            {
                float t = time, l = length;
                if (l <= 0f) return 0f;
                WrapMode w = EffectiveWrap;
                if (w == WrapMode.Loop) return Mathf.Repeat(t, l);
                if (w == WrapMode.PingPong) return Mathf.PingPong(t, l);
                return Mathf.Clamp(t, 0f, l);
            }
        }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        // The states, with the Animation they belong to: a copied component (Instantiate) makes its own.
        private sealed class States { internal Animation owner; internal bool autoPlayed; internal readonly List<AnimationState> list = new List<AnimationState>(); }
        private States _s;

        private List<AnimationState> _states
        {
            get
            {
                if (_s == null || !ReferenceEquals(_s.owner, this))
                {
                    var n = new States { owner = this };
                    if (_s != null) foreach (var st in _s.list) n.list.Add(st.CopyFor(this));
                    _s = n;
                }
                return _s.list;
            }
        }

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }
        public AnimationCullingType cullingType { get; set; }
        public Bounds localBounds { get; set; }

        public AnimationState this[string name] => State(name);

        public bool isPlaying { get { foreach (var s in _states) if (s.enabled) return true; return false; } }

        private AnimationState Find(string name) => _states.Find(s => s.name == name);

        /// <summary>
        /// A name with no state gets a new state holding a blank clip, so the indexer, Play,
        /// CrossFade, Blend and PlayQueued never meet null here; in Unity the indexer gives null
        /// for an unknown name and Play returns false.
        /// </summary>
        private AnimationState State(string name)
        {
            AnimationState s = Find(name);
            if (s == null) { AddClip(new AnimationClip { name = name }, name); s = Find(name); }
            return s;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) return;
            AnimationState s = Find(newName);
            if (s == null) { s = new AnimationState { name = newName, owner = this }; _states.Add(s); }
            s.clip = clip;
        }

        public bool IsPlaying(string name) { AnimationState s = Find(name); return s != null && s.enabled; }

        public bool Play() { return Play(PlayMode.StopSameLayer); }
        public bool Play(PlayMode mode)
        {
            if (clip == null) return false;
            string n = clip.name ?? "";
            if (Find(n) == null) AddClip(clip, n);
            return Play(n, mode);
        }
        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }

        // Stops the others of the state's layer (or all); a state that already plays keeps its time.
        public bool Play(string animation, PlayMode mode)
        {
            AnimationState s = State(animation);
            foreach (var o in _states)
                if (o != s && (mode == PlayMode.StopAll || o.layer == s.layer)) { o.enabled = false; o.time = 0f; }
            s.weight = 1f;
            s.enabled = true;
            return true;
        }

        public void CrossFade(string animation) { CrossFade(animation, 0.3f, PlayMode.StopSameLayer); }
        public void CrossFade(string animation, float fadeLength) { CrossFade(animation, fadeLength, PlayMode.StopSameLayer); }
        /// <summary>
        /// fadeLength is ignored: the state plays at full weight at once, and the others of its
        /// layer (or all) stop at once, where Unity fades the weights over fadeLength seconds.
        /// </summary>
        public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation, mode); }

        public void Blend(string animation) { Blend(animation, 1f, 0.3f); }
        public void Blend(string animation, float targetWeight) { Blend(animation, targetWeight, 0.3f); }
        /// <summary>
        /// The weight jumps to targetWeight at once and fadeLength is ignored; Unity fades the
        /// weight toward it over fadeLength seconds.
        /// </summary>
        public void Blend(string animation, float targetWeight, float fadeLength)
        {
            AnimationState s = State(animation);
            s.weight = targetWeight;
            s.enabled = true;
        }

        public AnimationState PlayQueued(string animation) { return PlayQueued(animation, QueueMode.CompleteOthers, PlayMode.StopSameLayer); }
        public AnimationState PlayQueued(string animation, QueueMode queue) { return PlayQueued(animation, queue, PlayMode.StopSameLayer); }
        /// <summary>
        /// When anything plays and the mode is CompleteOthers, the state is returned untouched and
        /// nothing here starts it later; Unity returns a new copy of the state that starts once the
        /// others finish.
        /// </summary>
        public AnimationState PlayQueued(string animation, QueueMode queue, PlayMode mode)
        {
            AnimationState s = State(animation);
            if (queue == QueueMode.PlayNow || !isPlaying) { s.time = 0f; Play(animation, mode); }
            return s;
        }

        public void Stop() { foreach (var s in _states) { s.enabled = false; s.time = 0f; } }
        public void Stop(string name) { AnimationState s = Find(name); if (s != null) { s.enabled = false; s.time = 0f; } }
        public void Rewind() { foreach (var s in _states) s.time = 0f; }

        // Applies the curves of the enabled states at their current time.
        public void Sample()
        {
            foreach (var s in _states.ToArray())
                if (s.enabled && s.clip != null) s.clip.Apply(transform, s.SampleTime);
        }

        // Run by EngineLoop.Frame after the scripts' Update: the first time, a playAutomatically clip starts.
        internal void Tick()
        {
            _ = _states;
            if (!_s.autoPlayed) { _s.autoPlayed = true; if (playAutomatically && clip != null) Play(); }
            if (enabled && gameObject.activeInHierarchy) Sample();
        }

        public IEnumerator GetEnumerator() { return _states.ToArray().GetEnumerator(); }
    }
}
