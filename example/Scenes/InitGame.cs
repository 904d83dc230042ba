/*
 * Builds the first two scenes. Init_Game holds only an InitScript. Logo_Studio creates a camera, a
 * background sprite, and a canvas with fog, the studio logo, the credits image and the game logo
 * group. It also creates a video player with an audio source and InitVideoAudio. InitLogos then
 * receives every one of these except the camera, the canvas and the title image.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Unwilling.Intro;

namespace Unwilling.Example
{
    public static partial class Scenes
    {
        /// <summary>The first scene: InitScript starts the clock and loads the studio logos.</summary>
        [Scene("Init_Game")]
        private static void InitGame()
        {
            Build.Add<InitScript>("InitScript");
        }

        /// <summary>The studio logo, its video and the Ink + FMOD credits, while the next scenes load behind.</summary>
        [Scene("Logo_Studio")]
        private static void LogoStudio()
        {
            UnityEngine.Camera camera = Build.Add<UnityEngine.Camera>("Main Camera");
            // The MainCamera tag lets Camera.main find this camera.
            camera.tag = "MainCamera";
            // At z -10 the camera sits in front of the sprites at z 0, so they fall inside its
            // view.
            camera.transform.position = new Vector3(0f, 0f, -10f);

            SpriteRenderer background = Build.Add<SpriteRenderer>("Background");
            background.sprite = Build.Sprite("logo_background");

            Transform canvas = Build.Add<Canvas>("Canvas").transform;
            CanvasGroup fog = Build.Group("Fog", canvas);
            // Two images of the same fog sprite, passed together as the single list m_fogImages.
            List<Image> fogImages = new List<Image> { Build.Image("Fog_1", fog.transform, "fog"), Build.Image("Fog_2", fog.transform, "fog") };
            Image cybebexLogo = Build.Image("CybeBex_Logo", canvas, "cybebex_logo", 0f);
            Image credits = Build.Image("Ink_FMOD_Credits", canvas, "ink_fmod_credits", 0f);
            CanvasGroup logoGroup = Build.Group("Unwilling_Logo", canvas, 0f);
            Image rotatingLogo = Build.Image("Logo_Circle", logoGroup.transform, "unwilling_logo_circle");
            Build.Image("Logo_Title", logoGroup.transform, "unwilling_logo");

            VideoPlayer video = Build.Add<VideoPlayer>("Logo_Video");
            video.clip = new VideoClip { name = "cybebex_logo_video", length = 5.0 };
            video.gameObject.AddComponent<AudioSource>();
            video.gameObject.AddComponent<InitVideoAudio>();

            InitLogos logos = Build.Add<InitLogos>("InitLogos");
            Build.Set(logos, "m_fogCanvasroup", fog);
            Build.Set(logos, "m_fogImages", fogImages);
            Build.Set(logos, "m_cybebexLogo", cybebexLogo);
            Build.Set(logos, "m_InkAndFMODCreditsImage", credits);
            Build.Set(logos, "m_backgroundRenderer", background);
            Build.Set(logos, "m_videoLogoPlayer", video);
            Build.Set(logos, "m_logoCanvasGroup", logoGroup);
            // InitLogos gets only the circle's RectTransform, not the title's, as the logo part to
            // rotate.
            Build.Set(logos, "m_logoToRotateRectTransform", rotatingLogo.rectTransform);
        }
    }
}
