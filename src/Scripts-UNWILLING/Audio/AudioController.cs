using FMOD.Studio;
using FMODUnity;
using UnityEngine;
using Unwilling.Character;
using Unwilling.Save;
using FMOD;
using Unwilling.Timer;

namespace Unwilling.Audio {
    public class AudioController : Utils.Singleton<AudioController> {

        #region Parameters
        private EventInstance m_musicEvent;
        private EventInstance m_auxiliarMusicEvent;
        private EventInstance m_interiorMusicEvent;

        private EventInstance m_snapshotEvent;
        private OneShotEvent m_oneShotEvent;

        private MusicState m_currentMusicState = MusicState.NONE;
        private MusicState m_previousMusicState = MusicState.NONE;

        private string m_currentMusicString;
        private string m_previousMusicString;
        #endregion
        public enum MusicState {
            NONE,
            RICHMUSIC,
            CENTRALMUSIC,
            POORMUSIC,
            CONTEMPLATE,
            DIALOGUE,
            EVENTMUSIC,
            DREAMMUSIC,
            INTERIORMUSIC
        }

        protected AudioController() { }

        void Awake() {
            SaveGameManager.SaveLoaded += OnSaveLoaded;
            ResetGame.EvResetGame += OnResetGame;
        }

        void Update() {

        }

        void OnDestroy() {
            SaveGameManager.SaveLoaded -= OnSaveLoaded;
            ResetGame.EvResetGame -= OnResetGame;
            base.OnDestroy();
        }

        void OnApplicationQuit() {
            StopMusic();
        }

        public void CreateUncontrolledEvent(string newMusicEvent) {
            if (!string.IsNullOrEmpty(newMusicEvent)) {
                EventInstance uncEvent = RuntimeManager.CreateInstance(newMusicEvent);
                uncEvent.start();
            }
        }

        public void StopEventWithName(string eventName) {
            EventDescription eventDescription;
            RESULT result = RuntimeManager.StudioSystem.getEvent(eventName, out eventDescription);
            if (result != RESULT.OK) return;

            EventInstance[] instanceArray;
            eventDescription.getInstanceList(out instanceArray);
            foreach (var event2stop in instanceArray) {
                event2stop.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                event2stop.release();
            }
        }

        public void SetMusicParamWithName(string eventName, string param, float paramValue) {
            EventDescription eventDescription;
            RuntimeManager.StudioSystem.getEvent(eventName, out eventDescription);

            EventInstance[] instanceArray;
            eventDescription.getInstanceList(out instanceArray);
            foreach (var event2config in instanceArray) {
                event2config.setParameterValue(param, paramValue);
            }
        }

        public void ChangeMusicTo(string newMusicEvent, MusicState newState) {
            EventDescription eventDescription;
            if (newState != m_currentMusicState) {

                m_previousMusicState = m_currentMusicState;
                m_currentMusicState = newState;

                m_previousMusicString = m_currentMusicString;
                m_currentMusicString = newMusicEvent;

                RuntimeManager.StudioSystem.getEvent(newMusicEvent, out eventDescription);
                if (eventDescription.isValid()) {
                    switch (newState) {
                        case MusicState.DIALOGUE:                        
                        case MusicState.CONTEMPLATE:                        
                        case MusicState.EVENTMUSIC:
                            if(m_musicEvent.isValid()) {
                                m_musicEvent.setPaused(true);
                            }
                            if(m_interiorMusicEvent.isValid()) {//Interior can have more than a DIALOGUE State
                                m_interiorMusicEvent.setPaused(true);
                            }
                            if (m_auxiliarMusicEvent.isValid()) {
                                m_auxiliarMusicEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                                m_auxiliarMusicEvent.release();
                            }
                            m_auxiliarMusicEvent = RuntimeManager.CreateInstance(m_currentMusicString);
                            m_auxiliarMusicEvent.start();
                            break;
                        case MusicState.INTERIORMUSIC:
                            switch (m_previousMusicState) {
                                case MusicState.DIALOGUE:                                    
                                    m_auxiliarMusicEvent.setPaused(true);
                                    m_auxiliarMusicEvent.stop(STOP_MODE.ALLOWFADEOUT);
                                    m_auxiliarMusicEvent.release();
                                    m_interiorMusicEvent.setPaused(false);
                                    break;
                                case MusicState.CENTRALMUSIC:
                                case MusicState.RICHMUSIC:
                                case MusicState.POORMUSIC:
                                case MusicState.NONE:
                                    if (m_musicEvent.isValid()) {
                                        m_musicEvent.setPaused(true);
                                    }
                                    m_interiorMusicEvent = RuntimeManager.CreateInstance(m_currentMusicString);
                                    m_interiorMusicEvent.start();
                                    break;
                                case MusicState.INTERIORMUSIC://EX: CARETAKER > CORN > CORN. WE JUST STOP IT AND CREATE A NEW HERE
                                    if(m_interiorMusicEvent.isValid()) {
                                        m_interiorMusicEvent.setPaused(true);
                                        m_interiorMusicEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                                        m_interiorMusicEvent.release();
                                    }
                                    m_interiorMusicEvent = RuntimeManager.CreateInstance(m_currentMusicString);
                                    m_interiorMusicEvent.start();
                                    break;
                                default:                                    
                                    UnityEngine.Debug.Log("This state it's not programmed: " + m_currentMusicState.ToString() + "  " + m_previousMusicState);
                                    break;
                            }
                            break;
                        default:
                            if (m_auxiliarMusicEvent.isValid()) {
                                m_auxiliarMusicEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                                m_auxiliarMusicEvent.release();
                            }
                            if (m_interiorMusicEvent.isValid()) {
                                m_interiorMusicEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                                m_interiorMusicEvent.release();
                            }
                            if (m_musicEvent.isValid()) {
                                m_musicEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                                m_musicEvent.release();
                            }

                            m_musicEvent = RuntimeManager.CreateInstance(m_currentMusicString);
                            m_musicEvent.start();
                            break;
                    }
                }
                else {
                    UnityEngine.Debug.LogWarning("Music/SFX " + newMusicEvent + " Event not valid, but we carry on");
                }
            }
            else {
                UnityEngine.Debug.LogWarning("There's no music to change");
            }
        }

        public void ReturnToMainMusic() {
            m_previousMusicState = m_currentMusicState;
            m_currentMusicState = MusicState.CENTRALMUSIC;

            if (m_auxiliarMusicEvent.isValid()) {
                m_auxiliarMusicEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                m_auxiliarMusicEvent.release();
            }

            if (m_interiorMusicEvent.isValid()) {
                m_interiorMusicEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                m_interiorMusicEvent.release();
            }

            if (m_musicEvent.isValid()) {
                m_musicEvent.setPaused(false);
            }
        }

        public void ChangeToPreviousMusicFromDialogue() {
            if (m_previousMusicState == MusicState.RICHMUSIC || PlayerController.Instance.CurrentInterior == Interior.InteriorManager.InteriorToTransition.EXTERIOR) {
                ReturnToMainMusic();
            } else {
                EventDescription eventDescription;

                if (m_previousMusicState != MusicState.NONE) {

                    RuntimeManager.StudioSystem.getEvent(m_currentMusicString, out eventDescription);
                    if (eventDescription.isValid()) {
                        //Set a new current music string before everything because we are doing a SWAP
                        m_currentMusicString = m_previousMusicString;

                        //Dependiendo del estado anterior, tengo que preguntar por lista de estados con switch o algo 
                        //Para asi saber el tipo de estado anterior en el que estabamos y volver a reproducir ese sonido anterior
                        switch (m_previousMusicState) {
                            case MusicState.CENTRALMUSIC:
                            case MusicState.RICHMUSIC:
                            case MusicState.POORMUSIC:
                                if (m_auxiliarMusicEvent.isValid()) {
                                    m_auxiliarMusicEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                                    m_auxiliarMusicEvent.release();
                                }
                                if (m_interiorMusicEvent.isValid()) {
                                    m_interiorMusicEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                                    m_interiorMusicEvent.release();
                                }
                                m_musicEvent.setPaused(false);
                                break;
                            case MusicState.DIALOGUE:
                                m_auxiliarMusicEvent.setPaused(false);
                                break;
                            case MusicState.INTERIORMUSIC:
                                if (m_auxiliarMusicEvent.isValid()) {
                                    m_auxiliarMusicEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                                    m_auxiliarMusicEvent.release();
                                }
                                m_interiorMusicEvent.setPaused(false);

                                break;
                            default:
                                UnityEngine.Debug.Log("CHANGE PREVIOUS MUSIC: " + m_previousMusicString + " " + "m_currentMusicState: " + m_currentMusicState + " m_previousMusicState: " + m_previousMusicState);
                                break;
                        }
                        //Reajust what is the current state and previous state after doing the Swap
                        MusicState musicStateAux = m_currentMusicState;
                        m_currentMusicState = m_previousMusicState;
                        m_previousMusicState = musicStateAux;
                    }
                    else {
                        UnityEngine.Debug.LogWarning("Music/SFX " + m_currentMusicState + " Event not valid, but we carry on");
                    }
                }
            }
        }

        public void StopMusic() {
            m_currentMusicState = MusicState.NONE;
            if (m_musicEvent.isValid()) {
                m_musicEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                m_musicEvent.release();
            }
            if (m_interiorMusicEvent.isValid()) {
                m_interiorMusicEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                m_interiorMusicEvent.release();
            }
            if (m_auxiliarMusicEvent.isValid()) {
                m_auxiliarMusicEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
                m_auxiliarMusicEvent.release();
            }
        }

        public void PauseMusic() {
            m_currentMusicState = MusicState.NONE;
            if (m_musicEvent.isValid()) {
                m_musicEvent.setPaused(true);
            }
            if (m_auxiliarMusicEvent.isValid()) {
                m_auxiliarMusicEvent.setPaused(true);
            }
        }

        public void ResumeMusic() {
            if (m_musicEvent.isValid())
                m_musicEvent.setPaused(false);

            if (m_auxiliarMusicEvent.isValid()) {
                m_auxiliarMusicEvent.setPaused(false);
            }
        }

        public void SetMusicParam(string paramName, float paramValue) {
            m_musicEvent.setParameterValue(paramName, paramValue);
        }

        public void PlayOneShot(string oneShotName) {
            RuntimeManager.PlayOneShot(oneShotName, PlayerController.Instance.GetPlayerPosition());
        }

        #region Referenced One Shot
        public void InitReferencedOneShot(string oneShotName, Vector3 pos) {
            m_oneShotEvent = new OneShotEvent(oneShotName, pos);
        }

        public void PlayReferencedOneShot() {
            m_oneShotEvent.Play();
        }

        public void TriggerCueOneShot() {
            m_oneShotEvent.TriggerCue();
        }

        public void SetOneShotParam(string paramName, float paramValue) {
            m_oneShotEvent.ChangeParam(paramName, paramValue);
        }
        #endregion Referenced One Shot END

        public void TriggerCueMusic() {
            EventDescription eventDescription;
            m_musicEvent.getDescription(out eventDescription);

            bool hasCue;
            eventDescription.hasCue(out hasCue);

            if (hasCue) {
                m_musicEvent.triggerCue();
            }
            else {
                UnityEngine.Debug.LogWarning("Tried to Trigger Cue, but current MUSIC EVENT didn't have one");
            }
        }

        public void CreateSnapshot(string snapshot) {
#if UNITY_EDITOR || UNITY_STANDALONE
            m_snapshotEvent = RuntimeManager.CreateInstance(snapshot);
            m_snapshotEvent.start();
#endif
        }

        public void StopSnapshot() {
#if UNITY_EDITOR || UNITY_STANDALONE
            m_snapshotEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
#endif
        }

        public void ReleaseSnapshot() {
#if UNITY_EDITOR || UNITY_STANDALONE
            m_snapshotEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            m_snapshotEvent.release();
#endif
        }

        void OnSaveLoaded(SaveGameData saveGameData) {
            StopMusic();
            StopSnapshot();
        }

        void OnResetGame() {
            StopMusic();
            ReleaseSnapshot();
        }

        internal class OneShotEvent {
            private EventInstance _eventInstance;
            private string _eventPath;

            public OneShotEvent(string name, Vector3 pos) {
                _eventPath = name;

                _eventInstance = RuntimeManager.CreateInstance(_eventPath);
                ATTRIBUTES_3D attributes = new ATTRIBUTES_3D();
                if (_eventInstance.get3DAttributes(out attributes) != RESULT.OK) {
                    attributes = new ATTRIBUTES_3D();
                }
                attributes.position = FMODUnity.RuntimeUtils.ToFMODVector(pos);
                _eventInstance.set3DAttributes(attributes);
            }

            public string Name {
                get { return _eventPath; }
            }

            public void Play() {
                _eventInstance.start();
            }

            public void Stop() {
                _eventInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            }

            public void StopAndFadeOut() {
                _eventInstance.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            }

            public void StopAndRelease() {
                _eventInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
                _eventInstance.release();
            }

            public void TriggerCue() {
                EventDescription eventDescription;
                _eventInstance.getDescription(out eventDescription);

                bool hasCue;
                eventDescription.hasCue(out hasCue);

                if (hasCue) {
                    _eventInstance.triggerCue();
                }
                else {
                    UnityEngine.Debug.LogWarning("Tried to Trigger Cue, but current ONE SHOT EVENT didn't have one");
                }
            }

            public void ChangeParam(string paramName, float paramValue) {
                _eventInstance.setParameterValue(paramName, paramValue);
            }
        }
    }
}
