// Stand-in for the Unity engine's particles (ParticleSystem and the legacy ParticleEmitter, ParticleRenderer,
// ParticleAnimator): keep their settings and the play state; a particle lives startLifetime seconds of the
// system's time, which runs with Time.time while playing. Nothing is drawn.
using System;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        // Death times of the living particles; replaced, never changed in place, so a copied system keeps its own.
        private float[] _deaths = new float[0];
        private float _t, _stamp = Time.time, _playStart;
        private bool _playing, _paused, _touched;

        public float duration { get; set; } = 5f;
        public bool loop { get; set; } = true;
        public bool playOnAwake { get; set; } = true;
        public Color startColor { get; set; } = Color.white;
        public float startLifetime { get; set; } = 5f;

        // As in the engine, a system that plays on awake plays until told otherwise.
        private void Advance()
        {
            if (!_touched) { _touched = true; _playing = playOnAwake; }
            float now = Time.time;
            if (!_paused) _t += now - _stamp;
            _stamp = now;
            if (_playing && !loop && _t - _playStart >= duration) _playing = false;
            _deaths = Array.FindAll(_deaths, d => d > _t);
        }

        public bool isPlaying { get { Advance(); return _playing && !_paused; } }
        public bool isStopped { get { Advance(); return !_playing && !_paused; } }

        public bool IsAlive() { Advance(); return _playing || _deaths.Length > 0; }

        public void Play() { Advance(); if (!_playing) { _playing = true; _playStart = _t; } _paused = false; }
        public void Stop() { Advance(); _playing = false; _paused = false; }
        public void Clear() { Advance(); _deaths = new float[0]; }

        public void Emit(int count)
        {
            Advance();
            float[] d = new float[_deaths.Length + Math.Max(0, count)];
            _deaths.CopyTo(d, 0);
            for (int i = _deaths.Length; i < d.Length; i++) d[i] = _t + startLifetime;
            _deaths = d;
        }

        // Restarts and fast-forwards by t seconds, then holds the system paused.
        public void Simulate(float t)
        {
            Advance();
            _deaths = new float[0];
            _playing = true;
            _playStart = _t;
            _t += t;
            _paused = true;
            Advance();
        }
    }

    public class ParticleEmitter : Component
    {
        public bool emit { get; set; } = true;
        public float minSize { get; set; } = 0.1f;
        public float maxSize { get; set; } = 0.1f;
        public float maxEnergy { get; set; } = 3f;
        public Vector3 worldVelocity { get; set; }
        public Vector3 localVelocity { get; set; }
        public Vector3 rndVelocity { get; set; }
    }

    public sealed class ParticleRenderer : Renderer
    {
        public float maxParticleSize { get; set; } = 0.25f;
    }

    public sealed class ParticleAnimator : Component
    {
        public Vector3 force { get; set; }
        public Vector3 rndForce { get; set; }
    }
}
