// Stand-in for UnityEngine.Video and UnityEngine.Playables/Timeline: nothing is shown or heard here; a video
// prepares in one frame and plays for its clip's length, a director's time runs to its asset's duration and
// holds there.
using System;
using UnityEngine.Playables;

namespace UnityEngine.Video
{
    /// <summary>
    /// The length is settable here and starts at one second, while Unity's VideoClip.length is
    /// read-only and comes from the imported video.
    /// </summary>
    public sealed class VideoClip : Object
    {
        /// <summary>Seconds.</summary>
        public double length { get; set; } = 1.0;
    }

    public sealed class VideoPlayer : MonoBehaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        private bool m_preparing;
        private double m_playEnd;

        public event EventHandler prepareCompleted;
        public event EventHandler loopPointReached;

        public VideoClip clip { get; set; }
        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }
        public bool isLooping { get; set; }
        public float targetCameraAlpha { get; set; } = 1f;
        public double time { get; set; }

        public void Prepare()
        {
            isPrepared = false;
            m_preparing = true;
        }

        public void Play()
        {
            isPrepared = true;
            m_preparing = false;
            isPlaying = true;
            time = 0;
            m_playEnd = clip != null ? clip.length : 0.0;
        }

        private void Update()
        {
            if (m_preparing)
            {
                m_preparing = false;
                isPrepared = true;
                prepareCompleted?.Invoke(this);
            }
            if (isPlaying)
            {
                time += Time.deltaTime;
                if (time >= m_playEnd)
                {
                    if (isLooping)
                    {
                        time = 0;
                    }
                    else
                    {
                        isPlaying = false;
                    }
                    loopPointReached?.Invoke(this);
                }
            }
        }
    }
}

namespace UnityEngine.Playables
{
    public enum PlayState
    {
        Paused,
        Playing
    }

    public abstract class PlayableAsset : ScriptableObject
    {
        public virtual double duration => 0.0;
    }

    public class PlayableDirector : MonoBehaviour
    {
        public PlayableAsset playableAsset { get; set; }
        public double time { get; set; }
        public PlayState state { get; private set; }

        /// <summary>
        /// This stub never raises stopped, so a director that reaches its asset's duration just
        /// holds there; Unity raises stopped when a director stops playing.
        /// </summary>
        public event Action<PlayableDirector> stopped;

        public void Play()
        {
            state = PlayState.Playing;
        }

        public void Pause() => state = PlayState.Paused;

        public void Resume() => state = PlayState.Playing;

        private void Update()
        {
            if (state == PlayState.Playing && playableAsset != null)
            {
                time = Math.Min(time + Time.deltaTime, playableAsset.duration);
            }
        }
    }
}

namespace UnityEngine.Timeline
{
    /// <summary>A timeline, known here by its length.</summary>
    public class TimelineAsset : PlayableAsset
    {
        public double fixedDuration { get; set; }

        public override double duration => fixedDuration;
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok,
        NotInitialized
    }

    /// <summary>No analytics service here: events are accepted and dropped.</summary>
    public static class AnalyticsEvent
    {
        public static AnalyticsResult Custom(string customEventName, System.Collections.Generic.IDictionary<string, object> eventData = null)
        {
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine.Assertions
{
    /// <summary>
    /// Empty here, so none of Unity's assertion methods exist in this stub.
    /// </summary>
    public static class Assert
    {
    }
}

namespace UnityEngine.U2D
{
    /// <summary>
    /// Has no members here, unlike Unity's SpriteAtlas, which offers GetSprite and GetSprites.
    /// </summary>
    public class SpriteAtlas : Object
    {
    }
}
