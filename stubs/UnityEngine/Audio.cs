// Stand-in for the Unity engine's AudioClip and AudioSource: keep their settings and the play state, make no sound.
// A source plays for its clip's length (real time), or until stopped when it loops.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        // A placeholder clip (art) lasts 1 s.
        public float length { get; set; } = 1f;
    }

    public sealed class AudioSource : Behaviour
    {
        private bool _playing, _paused;
        private float _start, _pausedAt;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float volume { get; set; } = 1f;
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;

        private float Elapsed => (_paused ? _pausedAt : Time.realtimeSinceStartup) - _start;

        public bool isPlaying
        {
            get
            {
                if (_playing && !_paused && !loop && (clip == null || Elapsed >= clip.length)) _playing = false;
                return _playing && !_paused;
            }
        }

        public void Play()
        {
            if (_paused) { _start += Time.realtimeSinceStartup - _pausedAt; _paused = false; }
            else _start = Time.realtimeSinceStartup;
            _playing = clip != null;
        }
        public void Pause() { if (_playing && !_paused) { _paused = true; _pausedAt = Time.realtimeSinceStartup; } }
        public void Stop() { _playing = _paused = false; }
    }
}
