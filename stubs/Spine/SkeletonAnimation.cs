// Stand-in for spine-unity's SkeletonAnimation: a component that runs its AnimationState each frame; no skeleton is drawn.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        public bool loop;

        public float timeScale = 1f;

        private AnimationState _state;
        private string _animationName;

        /// <summary>The component's own state (a copied component makes its own).</summary>
        public AnimationState state
        {
            get
            {
                if (_state == null || !ReferenceEquals(_state.Owner, this))
                {
                    _state = new AnimationState { Owner = this };
                }
                return _state;
            }
        }

        /// <summary>Setting another name starts that animation on track 0 with the current loop setting.</summary>
        public string AnimationName
        {
            get { return _animationName; }
            set
            {
                if (_animationName == value)
                {
                    return;
                }
                _animationName = value;
                if (string.IsNullOrEmpty(value))
                {
                    state.ClearTrack(0);
                }
                else
                {
                    state.SetAnimation(0, value, loop);
                }
            }
        }

        private void Update()
        {
            state.Update(Time.deltaTime * timeScale);
        }
    }
}
