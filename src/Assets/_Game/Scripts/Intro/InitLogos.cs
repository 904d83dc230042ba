/*
 * Plays the intro: a logo fades in and out, fog and background fade away, a prepared video plays,
 * then a credits image and a spinning logo appear. Two scenes load additively in the background
 * with activation held back until later in the sequence. Once the menu scene has loaded, it
 * becomes the active scene and the logo scene is unloaded. Video preparation races the fade chain:
 * if it finishes first, InitLogo starts the video. Otherwise m_checkPreaparingVideoReached passes
 * the start to LaunchVideo on prepareCompleted, and both paths then run the same tween chain.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

using Unwilling.Scenes;
using Unwilling.Utils;

namespace Unwilling.Intro
{
	public class InitLogos : MonoBehaviour
	{
		[SerializeField]
		private CanvasGroup				m_fogCanvasroup;

		[SerializeField]
		private List<Image>				m_fogImages = new List<Image>();

		[SerializeField]
		private Image					m_cybebexLogo;

		[SerializeField]
		private Image					m_InkAndFMODCreditsImage;

		[SerializeField]
		private SpriteRenderer			m_backgroundRenderer;

		[SerializeField]
		private VideoPlayer				m_videoLogoPlayer;

		[SerializeField]
		private CanvasGroup				m_logoCanvasGroup;

		[SerializeField]
		private RectTransform			m_logoToRotateRectTransform;

		/// <summary>
		/// Set when the fade chain has reached the video start before preparation finished, and
		/// LaunchVideo acts only once it is set.
		/// </summary>
		private bool					m_checkPreaparingVideoReached;
		/// <summary>
		/// Handle for the menu scene load, created inside InitLogo and released at the end of the
		/// chain.
		/// </summary>
		private AsyncOperation			async;
		private AsyncOperation			asyncLoadInterfaces;
		private VideoPlayer.EventHandler m_videoPrepared;
		/// <summary>
		/// Applied to the video's camera alpha on every LateUpdate.
		/// </summary>
		private float					cameraAlpha = 1f;

		void Start()
		{
			m_videoLogoPlayer.Prepare ();
			m_videoPrepared = new VideoPlayer.EventHandler (LaunchVideo);
			m_videoLogoPlayer.prepareCompleted += m_videoPrepared;

			asyncLoadInterfaces = SceneManager.LoadSceneAsync ("PersistentGameObjects", LoadSceneMode.Additive);
			// With activation off, the load waits near completion until the credits fade finishes.
			asyncLoadInterfaces.allowSceneActivation = false;

			InitLogo ();
		}

		private void LateUpdate ()
		{
			m_videoLogoPlayer.targetCameraAlpha = cameraAlpha;
		}

		private void InitLogo()
		{
			// Timeline: 1 s fade-in, then a 1 s wait, then the menu load starts alongside 1 s
			// fade-outs.
			m_cybebexLogo.DOFade (1f, 1f).SetEase (Ease.InOutSine).OnComplete(() => {
				DOTween.Sequence ().AppendInterval (1f).AppendCallback(() => {
					async = SceneManager.LoadSceneAsync ("Start_Menu", LoadSceneMode.Additive);
					async.allowSceneActivation = false;
					m_cybebexLogo.DOFade (0f, 1f).SetEase (Ease.InOutSine);
					for (int i = 0; i < m_fogImages.Count; i++)
					{
						m_fogImages [i].DOColor (new Color (0f, 0f, 0f, 0f), 1f);
					}
					m_fogCanvasroup.DOFade (0f, 1f).SetEase (Ease.InOutSine).OnComplete (() => {

						m_backgroundRenderer.DOFade (0f, 0.5f).SetEase (Ease.InOutSine);
						// Preparation may still be running here, in which case the flag below
						// hands the start to LaunchVideo.
						if (m_videoLogoPlayer.isPrepared)
						{
							m_videoLogoPlayer.Play ();

							// Measured from video start: credits fade in from 3.4 s to 4.2 s, the
							// persistent scene is released at 4.2 s, and the spin and logo fade
							// start at 4.7 s.
							DOTween.Sequence ().AppendInterval (3.4f).AppendCallback (() => {
								m_InkAndFMODCreditsImage.DOFade (1f, 0.8f).SetEase (Ease.InOutSine).OnComplete(() => {
									asyncLoadInterfaces.allowSceneActivation = true;

									DOTween.Sequence().AppendInterval(0.5f).AppendCallback(() => {
										// One full -360 degree turn every 100 s, restarting
										// forever.
										m_logoToRotateRectTransform.DORotate(new Vector3 (0f, 0f, -360f), 100f, RotateMode.FastBeyond360).SetLoops(-1, LoopType.Restart).SetEase(Ease.Linear);
										m_InkAndFMODCreditsImage.DOFade (0f, 0.4f).SetEase (Ease.InOutSine);

										m_backgroundRenderer.DOFade (1f, 0.8f).SetEase (Ease.InOutSine);
										m_logoCanvasGroup.DOFade (1f, 0.8f).SetEase (Ease.InOutSine);
									});
								});

								// Starts from the same point as the chain above, so the menu scene
								// is released at 3 s, before the credits appear.
								DOTween.Sequence().AppendInterval(3f).AppendCallback(() => {
									GameSceneManager.Instance.ActiveSceneGraphics = "Start_Menu";
									// Declared null first so the lambda can refer to itself and
									// unsubscribe after the menu scene arrives.
									UnityEngine.Events.UnityAction<Scene, LoadSceneMode> actionHandler = null;
									actionHandler = (s, e) => {
										if (s.name == "Start_Menu")
										{
											SceneManager.sceneLoaded -= actionHandler;
											SceneManager.SetActiveScene(SceneManager.GetSceneByName("Start_Menu"));
											SceneManager.UnloadSceneAsync("Logo_Studio");
										}
									};

									SceneManager.sceneLoaded += actionHandler;
									async.allowSceneActivation = true;
								});
							});
						}
						else
						{
							m_checkPreaparingVideoReached = true;
						}
					});
				});
			});
		}

		private void LaunchVideo(VideoPlayer _vp)
		{
			// Acts only if the fade chain is already waiting, so the video is never started twice.
			if (!_vp.isPlaying && m_checkPreaparingVideoReached)
			{
				m_videoLogoPlayer.Play();
				DOTween.Sequence ().AppendInterval (3.4f).AppendCallback (() => {
					m_InkAndFMODCreditsImage.DOFade (1f, 0.8f).SetEase (Ease.InOutSine).OnComplete(() => {
						asyncLoadInterfaces.allowSceneActivation = true;
						DOTween.Sequence().AppendInterval(0.5f).AppendCallback(() => {
							m_logoToRotateRectTransform.DORotate(new Vector3 (0f, 0f, -360f), 100f, RotateMode.FastBeyond360).SetLoops(-1, LoopType.Restart).SetEase(Ease.Linear);
							m_InkAndFMODCreditsImage.DOFade (0f, 0.4f).SetEase (Ease.InOutSine);
							m_backgroundRenderer.DOFade (1f, 0.8f).SetEase (Ease.InOutSine);
							m_logoCanvasGroup.DOFade (1f, 0.8f).SetEase (Ease.InOutSine);
						});
					});

					DOTween.Sequence().AppendInterval(3f).AppendCallback(() => {
						GameSceneManager.Instance.ActiveSceneGraphics = "Start_Menu";
						UnityEngine.Events.UnityAction<Scene, LoadSceneMode> actionHandler = null;
						actionHandler = (s, e) => {
							if (s.name == "Start_Menu")
							{
								SceneManager.sceneLoaded -= actionHandler;
								SceneManager.SetActiveScene(SceneManager.GetSceneByName("Start_Menu"));
								SceneManager.UnloadSceneAsync("Logo_Studio");
							}
						};

						SceneManager.sceneLoaded += actionHandler;
						async.allowSceneActivation = true;
					});
				});
			}
		}
	}
}
