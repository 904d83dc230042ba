// Stand-in for FMOD for Unity (namespace FMODUnity, the 1.10 integration; no sound device here): RuntimeManager's
// static calls create event instances, play one-shots and set VCA volumes on the studio stand-in (Studio.cs),
// and keep a record of it all for the host and tests: RuntimeManager.Instances, OneShots, VcaVolume(path),
// cleared by RuntimeManager.Reset(). FMODUnity.Settings is left out on purpose (the game's own
// Settings.SettingsManager must not bind to it).
using System;
using System.Collections.Generic;
using FMOD.Studio;
using UnityEngine;

namespace FMODUnity
{
    /// <summary>Marks a string field as holding an event path.</summary>
    public class EventRefAttribute : PropertyAttribute
    {
    }

    /// <summary>Thrown by RuntimeManager.CreateInstance for a path that names no event.</summary>
    public class EventNotFoundException : Exception
    {
        public EventNotFoundException(string path)
            : base("[FMOD] Event not found: " + (path ?? "null"))
        {
        }
    }

    /// <summary>Thrown by RuntimeManager.GetVCA for a path that names no VCA.</summary>
    public class VCANotFoundException : Exception
    {
        public VCANotFoundException(string path)
            : base("[FMOD] VCA not found: " + (path ?? "null"))
        {
        }
    }

    public static class RuntimeUtils
    {
        public static FMOD.VECTOR ToFMODVector(this Vector3 vector)
        {
            return new FMOD.VECTOR { x = vector.x, y = vector.y, z = vector.z };
        }
    }

    /// <summary>
    /// What the stand-in remembers of one event instance (host-facing; not part of FMOD). Nothing ends by
    /// itself here: an instance is playing from start() until stop(), and a released one keeps its last state.
    /// </summary>
    public sealed class InstanceRecord
    {
        internal readonly EventData m_event;
        internal readonly Dictionary<string, float> m_parameters = new Dictionary<string, float>();

        internal InstanceRecord(EventData data)
        {
            m_event = data;
        }

        public string Path => m_event.path;

        /// <summary>PLAYING after start(), STOPPED before it and after stop().</summary>
        public PLAYBACK_STATE State { get; internal set; } = PLAYBACK_STATE.STOPPED;

        /// <summary>Started and not stopped (a paused instance is still playing, as in FMOD).</summary>
        public bool Playing => State == PLAYBACK_STATE.PLAYING;

        public bool Paused { get; internal set; }

        /// <summary>release() was called (or RuntimeManager.Reset()): its handles are no longer valid.</summary>
        public bool Released { get; internal set; }

        public IReadOnlyDictionary<string, float> Parameters => m_parameters;

        public FMOD.ATTRIBUTES_3D Attributes { get; internal set; }

        public override string ToString()
        {
            return Path + " (" + (Playing ? "playing" : "stopped") + (Paused ? ", paused" : "") + (Released ? ", released" : "") + ")";
        }
    }

    /// <summary>FMOD's object in the scene; the game uses only its static members.</summary>
    public class RuntimeManager : MonoBehaviour
    {
        private static readonly List<string> s_oneShots = new List<string>();

        public static FMOD.Studio.System StudioSystem => new FMOD.Studio.System();

        /// <summary>A new (stopped) instance of the event; throws EventNotFoundException if the path names no event.</summary>
        public static EventInstance CreateInstance(string path)
        {
            EventData data = StudioState.GetEvent(path);
            if (data == null)
            {
                throw new EventNotFoundException(path);
            }
            return StudioState.CreateInstance(data);
        }

        /// <summary>Recorded in OneShots; a path that names no event is only warned of, as FMOD for Unity does.</summary>
        public static void PlayOneShot(string path, Vector3 position = default)
        {
            if (!StudioState.IsEventPath(path))
            {
                UnityEngine.Debug.LogWarning("[FMOD] Event not found: " + (path ?? "null"));
                return;
            }
            s_oneShots.Add(path);
        }

        /// <summary>The VCA of that path, the same for the same path; throws VCANotFoundException if it names no VCA.</summary>
        public static VCA GetVCA(string path)
        {
            VcaData data = StudioState.GetVca(path, true);
            if (data == null)
            {
                throw new VCANotFoundException(path);
            }
            return new VCA(data);
        }

        #region Host-facing record (not part of FMOD)

        /// <summary>Every instance created since the last Reset(), in order, released ones included.</summary>
        public static IReadOnlyList<InstanceRecord> Instances => StudioState.s_instances;

        /// <summary>The paths of the one-shots played since the last Reset(), in order.</summary>
        public static IReadOnlyList<string> OneShots => s_oneShots;

        /// <summary>The volume last set on that VCA; 1 (FMOD's default) if the game never set it.</summary>
        public static float VcaVolume(string path)
        {
            VcaData data = StudioState.GetVca(path, false);
            return data != null ? data.volume : 1f;
        }

        /// <summary>Forgets every instance, one-shot and VCA volume; the handles given out so far become invalid.</summary>
        public static void Reset()
        {
            StudioState.Reset();
            s_oneShots.Clear();
        }

        #endregion
    }
}
