// Stand-in for FMOD Studio (namespace FMOD.Studio, version 1.10 API; no sound device here): event instances,
// event descriptions, the studio system and VCAs are handles onto state kept in memory, so that the host and
// tests can read what the game asked to hear (see FMODUnity.RuntimeManager). There are no banks: any
// "event:/..." or "snapshot:/..." path is an event, any "vca:/..." path a VCA. Nothing ends by itself: an
// instance plays until it is stopped.
using System;
using System.Collections.Generic;
using System.Linq;
using FMODUnity;

namespace FMOD.Studio
{
    public enum STOP_MODE
    {
        ALLOWFADEOUT,
        IMMEDIATE
    }

    /// <summary>Only PLAYING and STOPPED: nothing fades, starts late or sustains here.</summary>
    public enum PLAYBACK_STATE
    {
        PLAYING,
        STOPPED
    }

    /// <summary>A handle onto one instance of an event: copies of it act on the same instance.</summary>
    public struct EventInstance
    {
        internal readonly InstanceRecord m_record;

        internal EventInstance(InstanceRecord record)
        {
            m_record = record;
        }

        private bool Live => m_record != null && !m_record.Released;

        /// <summary>False for default(EventInstance), after release() and after RuntimeManager.Reset().</summary>
        public bool isValid() => Live;

        /// <summary>Plays the instance from its start (again, if it was playing).</summary>
        public RESULT start()
        {
            if (!Live)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            m_record.State = PLAYBACK_STATE.PLAYING;
            return RESULT.OK;
        }

        /// <summary>Stops at once whatever the mode: there is no fade-out to wait for here.</summary>
        public RESULT stop(STOP_MODE mode)
        {
            if (!Live)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            m_record.State = PLAYBACK_STATE.STOPPED;
            return RESULT.OK;
        }

        /// <summary>The handle becomes invalid; the record keeps the state the instance had.</summary>
        public RESULT release()
        {
            if (!Live)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            m_record.Released = true;
            m_record.m_event.instances.Remove(m_record);
            return RESULT.OK;
        }

        public RESULT setPaused(bool paused)
        {
            if (!Live)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            m_record.Paused = paused;
            return RESULT.OK;
        }

        /// <summary>Any parameter name is taken (there is no bank to check it against).</summary>
        public RESULT setParameterValue(string name, float value)
        {
            if (!Live)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            if (name == null)
            {
                return RESULT.ERR_INVALID_PARAM;
            }
            m_record.m_parameters[name] = value;
            return RESULT.OK;
        }

        public RESULT getDescription(out EventDescription description)
        {
            if (!Live)
            {
                description = default;
                return RESULT.ERR_INVALID_HANDLE;
            }
            description = new EventDescription(m_record.m_event);
            return RESULT.OK;
        }

        public RESULT triggerCue() => Live ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;

        public RESULT set3DAttributes(ATTRIBUTES_3D attributes)
        {
            if (!Live)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            m_record.Attributes = attributes;
            return RESULT.OK;
        }

        public RESULT get3DAttributes(out ATTRIBUTES_3D attributes)
        {
            if (!Live)
            {
                attributes = default;
                return RESULT.ERR_INVALID_HANDLE;
            }
            attributes = m_record.Attributes;
            return RESULT.OK;
        }
    }

    /// <summary>A handle onto an event (one per path).</summary>
    public struct EventDescription
    {
        internal readonly EventData m_event;

        internal EventDescription(EventData data)
        {
            m_event = data;
        }

        private bool Live => m_event != null && m_event.valid;

        public bool isValid() => Live;

        /// <summary>The instances of this event not yet released; an empty array for an invalid handle.</summary>
        public RESULT getInstanceList(out EventInstance[] array)
        {
            if (!Live)
            {
                array = new EventInstance[0];
                return RESULT.ERR_INVALID_HANDLE;
            }
            array = m_event.instances.Select(record => new EventInstance(record)).ToArray();
            return RESULT.OK;
        }

        /// <summary>A cue is a sustain point that the event's design has; with no bank here, no event has one.</summary>
        public RESULT hasCue(out bool cue)
        {
            cue = false;
            return Live ? RESULT.OK : RESULT.ERR_INVALID_HANDLE;
        }
    }

    /// <summary>The studio system (RuntimeManager.StudioSystem): it finds events by path.</summary>
    public struct System
    {
        /// <summary>OK for an "event:/" or "snapshot:/" path, else ERR_EVENT_NOTFOUND and an invalid description.</summary>
        public RESULT getEvent(string path, out EventDescription description)
        {
            EventData data = StudioState.GetEvent(path);
            description = new EventDescription(data);
            return data == null ? RESULT.ERR_EVENT_NOTFOUND : RESULT.OK;
        }
    }

    /// <summary>A handle onto a VCA (one per path); its volume starts at 1.</summary>
    public struct VCA
    {
        internal readonly VcaData m_vca;

        internal VCA(VcaData data)
        {
            m_vca = data;
        }

        private bool Live => m_vca != null && m_vca.valid;

        public RESULT setVolume(float volume)
        {
            if (!Live)
            {
                return RESULT.ERR_INVALID_HANDLE;
            }
            m_vca.volume = volume;
            return RESULT.OK;
        }
    }

    internal sealed class EventData
    {
        public readonly string path;
        public readonly List<InstanceRecord> instances = new List<InstanceRecord>();
        public bool valid = true;

        public EventData(string path)
        {
            this.path = path;
        }
    }

    internal sealed class VcaData
    {
        public float volume = 1f;
        public bool valid = true;
    }

    /// <summary>What stands in for the loaded banks and the live instances, until RuntimeManager.Reset().</summary>
    internal static class StudioState
    {
        private static readonly Dictionary<string, EventData> s_events = new Dictionary<string, EventData>();
        private static readonly Dictionary<string, VcaData> s_vcas = new Dictionary<string, VcaData>();
        internal static readonly List<InstanceRecord> s_instances = new List<InstanceRecord>();

        internal static bool IsEventPath(string path)
        {
            return path != null
                && (path.StartsWith("event:/", StringComparison.Ordinal)
                    || path.StartsWith("snapshot:/", StringComparison.Ordinal));
        }

        internal static bool IsVcaPath(string path) => path != null && path.StartsWith("vca:/", StringComparison.Ordinal);

        /// <summary>The event of that path, or null if the path names no event.</summary>
        internal static EventData GetEvent(string path)
        {
            if (!IsEventPath(path))
            {
                return null;
            }
            if (!s_events.TryGetValue(path, out EventData data))
            {
                data = new EventData(path);
                s_events[path] = data;
            }
            return data;
        }

        internal static EventInstance CreateInstance(EventData data)
        {
            InstanceRecord record = new InstanceRecord(data);
            data.instances.Add(record);
            s_instances.Add(record);
            return new EventInstance(record);
        }

        /// <summary>The VCA of that path, or null if the path names no VCA.</summary>
        internal static VcaData GetVca(string path, bool create)
        {
            if (!IsVcaPath(path))
            {
                return null;
            }
            if (!s_vcas.TryGetValue(path, out VcaData data) && create)
            {
                data = new VcaData();
                s_vcas[path] = data;
            }
            return data;
        }

        /// <summary>Every handle given out so far becomes invalid.</summary>
        internal static void Reset()
        {
            foreach (InstanceRecord record in s_instances)
            {
                record.Released = true;
            }
            foreach (EventData data in s_events.Values)
            {
                data.valid = false;
                data.instances.Clear();
            }
            foreach (VcaData data in s_vcas.Values)
            {
                data.valid = false;
            }
            s_instances.Clear();
            s_events.Clear();
            s_vcas.Clear();
        }
    }
}
