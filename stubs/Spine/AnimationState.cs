// Stand-in for the Spine runtime's AnimationState (spine-csharp 3.x): plays named animations on track 0 over time and raises Complete at each end.
namespace Spine
{
    public class AnimationState
    {
        /// <summary>There is no skeleton data here: every animation lasts this many seconds.</summary>
        public const float AnimationDuration = 1f;

        public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

        public event CompleteDelegate Complete;

        private string _animationName;
        private bool _loop;
        private float _time;
        private int _loopCount;
        private bool _finished;

        internal object Owner { get; set; }

        public float TimeScale { get; set; } = 1f;

        public void SetAnimation(int trackIndex, string animationName, bool loop)
        {
            _animationName = animationName;
            _loop = loop;
            _time = 0f;
            _loopCount = 0;
            _finished = false;
        }

        public void ClearTrack(int trackIndex)
        {
            _animationName = null;
        }

        /// <summary>Moves the track on; at each end of the animation raises Complete (once for a one-shot, at every turn for a loop).</summary>
        public void Update(float delta)
        {
            if (_animationName == null || _finished)
            {
                return;
            }
            _time += delta * TimeScale;
            while (_time >= AnimationDuration && _animationName != null && !_finished)
            {
                string playing = _animationName;
                _loopCount++;
                if (_loop)
                {
                    _time -= AnimationDuration;
                }
                else
                {
                    _finished = true;
                }
                Complete?.Invoke(this, 0, _loopCount);
                if (!ReferenceEquals(playing, _animationName) || _time < AnimationDuration)
                {
                    // A handler started another animation, or this turn is done.
                    break;
                }
            }
        }
    }
}
