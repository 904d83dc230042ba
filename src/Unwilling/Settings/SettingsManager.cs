/*
 * Keeps the player's settings in one serializable object that is stored as JSON in the persistent
 * data folder. At Awake the settings are read from the file if it exists, gaps are filled in, and
 * the result is applied to localization, the screen, VSync and the FMOD volume controls. Setting a
 * property only changes the in-memory object: SaveConfig writes it to disk, and the class applies
 * it only at Awake. Language is the exception, since ChangeLanguageTo applies the new language and
 * saves it at once.
 */
using System;
using System.IO;
using FMODUnity;
using Polyglot;
using UnityEngine;
using Unwilling.Utils;

namespace Unwilling.Settings
{
    /// <summary>
    /// The player's settings: language, resolution, fullscreen, VSync, effects and volumes. They are kept in
    /// Settings.json in the data folder, read back and applied at the start.
    /// </summary>
    public class SettingsManager : Singleton<SettingsManager>
    {
        [Serializable]
        private class ConfigData
        {
            /// <summary>
            /// Stored as the enum's name and parsed back in LoadConfig.
            /// </summary>
            public string language = Language.English.ToString();
            /// <summary>
            /// Resolution width and height stay 0 in a fresh object, and LoadConfig replaces them
            /// with the monitor's current resolution.
            /// </summary>
            public int resolutionWidth;
            public int resolutionHeight;
            public bool fullScreen = true;
            public bool vSync = true;
            public bool effects = true;
            public float masterVolume = 1f;
            public float musicVolume = 1f;
            public float sfxVolume = 1f;
        }

        private const string ConfigFileName = "Settings.json";

        /// <summary>
        /// Replaced as a whole when LoadConfig reads the file.
        /// </summary>
        private ConfigData m_config = new ConfigData();
        /// <summary>
        /// Holds the parsed enum next to the stored string, so readers never parse it again.
        /// </summary>
        private Language m_gameLanguageConfig = Language.English;

        protected SettingsManager() { }

        #region Properties

        public Language GameLanguageConfig => m_gameLanguageConfig;

        public int ResolutionWidth
        {
            get { return m_config.resolutionWidth; }
            set { m_config.resolutionWidth = value; }
        }

        public int ResolutionHeight
        {
            get { return m_config.resolutionHeight; }
            set { m_config.resolutionHeight = value; }
        }

        public bool FullScreen
        {
            get { return m_config.fullScreen; }
            set { m_config.fullScreen = value; }
        }

        public bool VSync
        {
            get { return m_config.vSync; }
            set { m_config.vSync = value; }
        }

        public bool Effects
        {
            get { return m_config.effects; }
            set { m_config.effects = value; }
        }

        public float MasterVolume
        {
            get { return m_config.masterVolume; }
            set { m_config.masterVolume = value; }
        }

        public float MusicVolume
        {
            get { return m_config.musicVolume; }
            set { m_config.musicVolume = value; }
        }

        public float SFXVolume
        {
            get { return m_config.sfxVolume; }
            set { m_config.sfxVolume = value; }
        }

        private static string ConfigPath => Path.Combine(Application.persistentDataPath, ConfigFileName);

        #endregion

        private void Awake()
        {
            LoadConfig();
            ApplyConfig();
        }

        #region Public Functions

        public Language GetCurrentLanguage()
        {
            return m_gameLanguageConfig;
        }

        /// <summary>
        /// Changes the game's language (by its name in Polyglot's Language), tells the localized elements and keeps it.
        /// </summary>
        public void ChangeLanguageTo(string languageName)
        {
            // An unknown name only logs an error, and the current language, the config and the
            // file stay unchanged.
            if (!Enum.TryParse(languageName, out Language language))
            {
                Debug.LogError("Language " + languageName + " is not supported.");
                return;
            }

            m_gameLanguageConfig = language;
            m_config.language = language.ToString();
            Localization.Instance.SelectedLanguage = language;
            SaveConfig();
        }

        public void SaveConfig()
        {
            // Overwrites the whole file in indented JSON, including every property changed since
            // the last save.
            File.WriteAllText(ConfigPath, JsonUtility.ToJson(m_config, true));
        }

        #endregion

        #region Private Functions

        private void LoadConfig()
        {
            if (File.Exists(ConfigPath))
            {
                // A file that parses to null falls back to defaults. With no file at all, the
                // defaults already in place are kept.
                m_config = JsonUtility.FromJson<ConfigData>(File.ReadAllText(ConfigPath)) ?? new ConfigData();
            }

            // For example, a first run has 0×0 stored, so a 1920×1080 monitor gives 1920×1080.
            if (m_config.resolutionWidth <= 0 || m_config.resolutionHeight <= 0)
            {
                m_config.resolutionWidth = Screen.currentResolution.width;
                m_config.resolutionHeight = Screen.currentResolution.height;
            }

            // A stored name that no longer parses falls back to English.
            if (!Enum.TryParse(m_config.language, out m_gameLanguageConfig))
            {
                m_gameLanguageConfig = Language.English;
            }
        }

        private void ApplyConfig()
        {
            if (Localization.Instance.SelectedLanguage != m_gameLanguageConfig)
            {
                Localization.Instance.SelectedLanguage = m_gameLanguageConfig;
            }

            // The resolution is set, and the event raised, only when the size or the fullscreen
            // mode differs from the stored one.
            if (Screen.width != m_config.resolutionWidth || Screen.height != m_config.resolutionHeight || Screen.fullScreen != m_config.fullScreen)
            {
                Screen.SetResolution(m_config.resolutionWidth, m_config.resolutionHeight, m_config.fullScreen);
                SResolution.EvResolutionHasChanged?.Invoke();
            }

            QualitySettings.vSyncCount = m_config.vSync ? 1 : 0;

            // The master volume scales each bus: master 0.5 with music 0.8 sets the music control
            // to 0.4.
            RuntimeManager.GetVCA("vca:/Music").setVolume(m_config.masterVolume * m_config.musicVolume);
            RuntimeManager.GetVCA("vca:/SFX").setVolume(m_config.masterVolume * m_config.sfxVolume);
        }

        #endregion
    }
}
