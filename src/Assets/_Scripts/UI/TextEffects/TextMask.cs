/*
 * Reveals a UI Text gradually by writing horizontal and vertical bounds to the Text's material
 * each frame, so the visible region sweeps along each rendered line and pauses at punctuation.
 * StartTextAnimation turns the laid-out glyph quads into per-line records of world positions and
 * stop points, then sets the state to MOVING. Update then calls TextAnimation, which moves three
 * edges toward the current stop and asks FindNextStopPoint for the next one. Completion reaches
 * the callback one frame late, through a handshake between TextAnimationEnded and Update. An
 * optional FMOD event plays while the edges move.
 */
using DG.Tweening;
using FMOD.Studio;
using FMODUnity;
using Rewired;
using System;
using System.Collections.Generic;
using Unwilling.Input;
using Unwilling.Settings;
using Unwilling.UI.Dialogue;
using Unwilling.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Unwilling.UI.UIExtensions;

namespace Unwilling.UI.TextEffects
{
    /// <summary>
    /// Update, Awake and the gizmos also run in the editor; RequireComponent guarantees the Text
    /// that Awake fetches.
    /// </summary>
    [ExecuteInEditMode]
    [RequireComponent(typeof(Text))]
    public class TextMask : MonoBehaviour
    {
        /// <summary>
        /// World-space extents of one rendered line. topY and botY bound it vertically, and initPos
        /// is the left edge of its first glyph. endPos is the right edge of its last glyph, and
        /// midPos holds the right edge of each punctuation stop, left to right.
        /// </summary>
        public class LinePosData
        {
            public float topY;
            public float botY;
            public float initPos;
            public float endPos;
            public List<float> midPos = new System.Collections.Generic.List<float>();
        }

        public Color TextColor
        {
            get { return m_textColor; }
            set { m_textColor = value; }
        }

        /// <summary>
        /// INIT and ENDED are idle; only MOVING makes Update advance the sweep.
        /// </summary>
        private enum TextAnimState { INIT, MOVING, ENDED }
        /// <summary>
        /// DEFAULT pauses at every stop point. FAST, entered by the first confirm press, heads
        /// straight for each line end with the fast speed and colour-fade width.
        /// </summary>
        private enum TextAnimSpeed { DEFAULT, FAST }

        private UIAnimComplete animCompleteCallback = null;

        /// <summary>
        /// SetupTextMask reads speeds, waits, widths and the mask texture from this asset in Awake,
        /// overwriting the field initialisers below.
        /// </summary>
        [SerializeField] private Unwilling.ScriptableObjects.TextMaskDataSO m_textMaskRef;
        [SerializeField] private Color m_textColor = Color.black;
        [SerializeField] private Color m_maskColorTint = Color.red;

        private Texture2D m_maskTexture;
        private float m_leftPoint;
        private float m_rightPoint;
        private float m_topPoint;
        private float m_botPoint;
        private float m_leftPointColor;

        private Shader m_shader;
        private Text m_text;

        private TextAnimState m_textAnimState;
        private TextAnimSpeed m_textAnimSpeed;

        /// <summary>
        /// Characters after which the sweep pauses; '.' is handled separately in
        /// DefineStopPointPositions so an ellipsis pauses once.
        /// </summary>
        private List<char> m_stopAnimationCharacters = new List<char>() {
            ',', ';', '?', '!' , ':' , '-'
        };

        /// <summary>
        /// m_currLineIndex indexes this list, m_currStopPointIndex indexes the current line's
        /// midPos, and m_currStopPosX is the x the edges are moving toward.
        /// </summary>
        private List<LinePosData> m_linesData = new List<LinePosData>();
        private int m_currStopPointIndex;
        private int m_currLineIndex;
        private float m_currStopPosX;

        private float m_textAnimationDefaultSpeed = 1000;
        private float m_textAnimationFastSpeed = 2400;
        private float m_timeToWaitInEachCharStop = 0.05f;
        private float m_timeToWaitInEachLineStop;
        private float m_timeToWait;
        private float m_currTimeToWaitInEachStopPassed = 0;
        /// <summary>
        /// The two following flags say whether the trailing edges move this frame;
        /// m_waitingInStopPos switches TextAnimation into its pause branch.
        /// </summary>
        private bool m_maskFollowing = false;
        private bool m_colorFadeFollowing = false;
        private bool m_waitingInStopPos = false;
        private float m_maskWidth = 75;
        private float m_colorFadeWidthDefault = 150;
        private float m_colorFadeWidthFast = 250;
        /// <summary>
        /// Screen.width / 1920, applied to speeds and widths so they keep the same share of the
        /// screen; it stays 0 until UpdateAspectRatio first runs.
        /// </summary>
        private float m_scaleFactorScreenRes = 0;
        private bool m_checkForAnimToEnd = false;
        /// <summary>
        /// Drives the one-frame delay before the completion callback; see TextAnimationEnded.
        /// </summary>
        private WaitForOneFrame m_waitBeforeStartingAnimation = WaitForOneFrame.IDLE;

        private EventInstance m_speakerSoundEventInstance;
        private bool m_playSound;

        private void Awake()
        {
            m_text = GetComponent<Text>();
            // SetupTextMask dereferences m_textMaskRef, so the asset must be assigned in the
            // inspector.
            SetupTextMask();
            // UpdateAspectRatio is hooked to resolution changes only when that delegate already
            // holds a handler; Start and StartTextAnimation recompute the scale regardless.
            if (SResolution.EvResolutionHasChanged != null)
            {
                SResolution.EvResolutionHasChanged += UpdateAspectRatio;
            }
        }

        private void Start()
        {
            UpdateAspectRatio();
            UpdateMaterialTextures();
        }

        private void Update()
        {
            // Second half of the completion handshake: a request made by TextAnimationEnded in an
            // earlier frame is promoted to WAITED, and TextAnimationEnded runs again to finish.
            if (m_waitBeforeStartingAnimation == WaitForOneFrame.CHANGE_TO_WAIT_FOR_1_FRAME)
            {
                m_waitBeforeStartingAnimation = WaitForOneFrame.WAITED;
                TextAnimationEnded();
            }

            // Runs every frame, so inspector colour changes and DOTween alpha fades reach the
            // material without further calls; the sweep itself advances only in play mode.
            UpdateMaterialColorValues();

            if (Application.isPlaying)
            {
                switch (m_textAnimState)
                {
                    case TextAnimState.INIT:
                        break;
                    case TextAnimState.MOVING:
                        TextAnimation();
                        break;
                    case TextAnimState.ENDED:
                        break;
                }
            }
        }

        private void OnDestroy()
        {
            if (SResolution.EvResolutionHasChanged != null)
            {
                SResolution.EvResolutionHasChanged -= UpdateAspectRatio;
            }
        }

        /// <summary>
        /// Debug view per line: red marks stops, cyan the top and bottom bounds across the rect
        /// width, green the start and end. For the current line, yellow marks the target, white the
        /// leading edge, magenta the mask edge and cyan the colour-fade edge. These are offset a
        /// unit or two and slightly shortened so markers that coincide stay apart.
        /// </summary>
        private void OnDrawGizmos()
        {
            foreach (var lineData in m_linesData)
            {
                Gizmos.color = Color.red;
                foreach (var stopPoint in lineData.midPos)
                {
                    Gizmos.DrawLine(new Vector2(stopPoint, lineData.topY), new Vector2(stopPoint, lineData.botY));
                }

                Gizmos.color = Color.cyan;
                Gizmos.DrawLine(new Vector2(m_text.transform.position.x - m_text.rectTransform.rect.width / 2, lineData.topY), new Vector2(m_text.transform.position.x + m_text.rectTransform.rect.width / 2, lineData.topY));
                Gizmos.DrawLine(new Vector2(m_text.transform.position.x - m_text.rectTransform.rect.width / 2, lineData.botY), new Vector2(m_text.transform.position.x + m_text.rectTransform.rect.width / 2, lineData.botY));

                Gizmos.color = Color.green;
                Gizmos.DrawLine(new Vector2(lineData.initPos, lineData.topY), new Vector2(lineData.initPos, lineData.botY));
                Gizmos.DrawLine(new Vector2(lineData.endPos, lineData.topY), new Vector2(lineData.endPos, lineData.botY));
            }

            if (m_linesData.Count > 0)
            {
                float topY = m_linesData[m_currLineIndex].topY * 1.02f;
                float botY = m_linesData[m_currLineIndex].botY * 0.98f;


                Gizmos.color = Color.yellow;
                Gizmos.DrawLine(new Vector2(m_currStopPosX + 2, topY), new Vector2(m_currStopPosX + 2, botY));

                Gizmos.color = Color.white;
                Gizmos.DrawLine(new Vector2(m_rightPoint + 1, topY), new Vector2(m_rightPoint + 1, botY));

                Gizmos.color = Color.magenta;
                Gizmos.DrawLine(new Vector2(m_leftPoint, topY), new Vector2(m_leftPoint, botY));

                Gizmos.color = Color.cyan;
                Gizmos.DrawLine(new Vector2(m_leftPointColor - 1, topY), new Vector2(m_leftPointColor - 1, botY));
            }
        }

        /// <summary>
        /// DefineStopPointPositions must run before SetTextAnimInit, which reads m_linesData[0], so
        /// text that yields no lines throws there. A given speakerSound is passed to FMOD's
        /// CreateInstance and started at once; the instance is stopped and restarted around pauses.
        /// Alpha is forced to 1 and the speed reset to DEFAULT.
        /// </summary>
        public void StartTextAnimation(UIAnimComplete callback = null, string speakerSound = null)
        {
            // Setup speaker sound
            if(speakerSound != null)
            {
                m_playSound = true;
                m_speakerSoundEventInstance = RuntimeManager.CreateInstance(speakerSound);
                m_speakerSoundEventInstance.start();
            }
            else
            {
                m_playSound = false;
            }

            animCompleteCallback = callback;
            DefineStopPointPositions();
            SetTextAnimInit();
            // Runs after SetTextAnimInit, so the start offsets computed there use the scale factor
            // as it stood before this call.
            UpdateAspectRatio();

            m_textColor = new Color(m_textColor.r, m_textColor.g, m_textColor.b, 1);
            m_textAnimState = TextAnimState.MOVING;
            m_textAnimSpeed = TextAnimSpeed.DEFAULT;
        }

        public void SetTextColorTo(Color targetColor)
        {
            m_textColor = targetColor;
        }

        public void SetTextAlphaTo(float alphaValue)
        {
            m_textColor = new Color(m_textColor.r, m_textColor.g, m_textColor.b, alphaValue);
        }

        /// <summary>
        /// Tweens only the alpha of m_textColor with InOutSine easing; Update copies the colour to
        /// material and Text each frame. The callback, when given, runs on tween completion.
        /// </summary>
        public void FadeTextAlphaTo(float alphaValue, float duration, UIAnimComplete callback = null)
        {
            if (callback != null)
            {
                DOTween.ToAlpha(
                () => { return m_textColor; },
                x => { m_textColor = x; },
                alphaValue, duration).SetEase(Ease.InOutSine).OnComplete(() => { callback(); });
            }
            else
            {
                DOTween.ToAlpha(
                () => { return m_textColor; },
                x => { m_textColor = x; },
                alphaValue, duration).SetEase(Ease.InOutSine);
            }
        }

        /// <summary>
        /// Sets the reverse extremes of SetShaderParamsToShowText and cancels a running sweep. The
        /// callback is dropped, a valid speaker sound is stopped and released, and the state
        /// returns to INIT so Update stops advancing it.
        /// </summary>
        public void SetShaderParamsToHideText()
        {
            m_text.material.SetFloat("_LeftPoint", float.MinValue);
            m_text.material.SetFloat("_RightPoint", float.MinValue);
            m_text.material.SetFloat("_TopPoint", float.MaxValue);
            m_text.material.SetFloat("_BotPoint", float.MaxValue);
            m_text.material.SetFloat("_LeftPointColor", float.MinValue);
            animCompleteCallback = null;

            if (m_speakerSoundEventInstance.isValid())
            {
                m_speakerSoundEventInstance.stop(STOP_MODE.IMMEDIATE);
                m_speakerSoundEventInstance.release();
            }
            m_textAnimState = TextAnimState.INIT;
        }

        /// <summary>
        /// Unlike SetShaderParamsToHideText, this leaves the animation state, callback and sound
        /// untouched.
        /// </summary>
        public void SetShaderParamsToShowText()
        {
            m_text.material.SetFloat("_LeftPoint", float.MaxValue);
            m_text.material.SetFloat("_RightPoint", float.MaxValue);
            m_text.material.SetFloat("_TopPoint", float.MinValue);
            m_text.material.SetFloat("_BotPoint", float.MinValue);
            m_text.material.SetFloat("_LeftPointColor", float.MaxValue);
        }

        /// <summary>
        /// Rebuilds m_linesData from the Text's cachedTextGenerator, so the text must already be
        /// laid out. Each character owns four vertices starting at j * 4. Vertex 0 gives the top,
        /// vertex 1 the right edge and vertex 2 the bottom, each offset by the transform's world
        /// position.
        /// </summary>
        private void DefineStopPointPositions()
        {
            m_linesData.Clear();

            Text textRef = GetComponent<Text>();

            TextGenerator generator = textRef.cachedTextGenerator;
            IList<UIVertex> verts = generator.verts;
            IList<UILineInfo> lines = generator.lines;
            char[] chars = textRef.text.ToCharArray();

            // Loop through all lines in text
            for (int i = 0; i < generator.lineCount; ++i)
            {
                // Get line start and end indexes
                int initIndex = lines[i].startCharIdx;
                int endIndex;

                if (i < lines.Count - 1)
                {
                    // endIndex is the character before the next line starts, or the last generated
                    // character on the final line. The loop below stops before it, so that
                    // character is neither measured nor checked for a stop.
                    endIndex = lines[i + 1].startCharIdx - 1;
                }
                else
                {
                    endIndex = generator.characterCount - 1;
                }

                // Check in all line for stop characters and add vertex ends to list
                List<int> lineStopPoints = new System.Collections.Generic.List<int>();
                Vector2 trasnformPos = m_text.transform.position;
                float lineMaxTopLimit = float.MinValue;
                float lineMinTopLimit = float.MaxValue;

                // Loop through line characters
                for (int j = initIndex; j < endIndex; j++)
                {
                    // Check for exceptions with dots in '...'
                    if (j + 2 < chars.Length)
                    {
                        // A dot followed by another dot is skipped, so in "Wait... no" only the
                        // third dot becomes a stop. The last two characters of the string are
                        // never checked because of the j + 2 bound.
                        if (chars[j] == '.')
                        {
                            if (chars[j + 1] == '.')
                            {
                                continue;
                            }
                            else
                            {
                                lineStopPoints.Add(j);
                            }
                        }
                        else
                        {
                            for (int charIndex = 0; charIndex < m_stopAnimationCharacters.Count; charIndex++)
                            {
                                if (chars[j] == m_stopAnimationCharacters[charIndex])
                                {
                                    lineStopPoints.Add(j);
                                    break;
                                }
                            }
                        }
                    }

                    // The highest vertex-0 y and lowest vertex-2 y across the line's glyphs give
                    // its vertical extent.
                    if (trasnformPos.y + verts[j * 4].position.y > lineMaxTopLimit)
                    {
                        lineMaxTopLimit = trasnformPos.y + verts[j * 4].position.y;
                    }

                    if (trasnformPos.y + verts[j * 4 + 2].position.y < lineMinTopLimit)
                    {
                        lineMinTopLimit = trasnformPos.y + verts[j * 4 + 2].position.y;
                    }
                }

                LinePosData linePosData = new LinePosData();
                // For positive y this pushes the top up and the bottom down by 0.2%.
                linePosData.topY = lineMaxTopLimit * 1.002f;
                linePosData.botY = lineMinTopLimit * 0.998f;
                linePosData.initPos = trasnformPos.x + verts[lines[i].startCharIdx * 4].position.x;
                // endPos uses the right edge of endIndex's quad, the character the loop above did
                // not visit.
                linePosData.endPos = trasnformPos.x + verts[endIndex * 4 + 1].position.x;

                foreach (var stop in lineStopPoints)
                {
                    linePosData.midPos.Add(trasnformPos.x + verts[stop * 4 + 1].position.x);
                }

                // A line whose loop saw no characters keeps the float.MinValue and float.MaxValue
                // sentinels, giving a huge or infinite height, and is dropped here.
                if(Mathf.Abs(linePosData.topY - linePosData.botY)< 5000)
                {
                    m_linesData.Add(linePosData);
                }       
            }
        }

        /// <summary>
        /// Picks the next target x. In DEFAULT, reaching endPos either moves to the next line, with
        /// all edges reset and the line wait, or flags the end on the last line. Otherwise the next
        /// midPos, or endPos once they run out, is taken with the char wait. FAST ignores mid stops
        /// and tests the line change on the colour-fade edge. It does nothing once the end is
        /// flagged.
        /// </summary>
        private void FindNextStopPoint()
        {
            if (!m_checkForAnimToEnd)
            {
                switch (m_textAnimSpeed)
                {
                    case TextAnimSpeed.DEFAULT:
                        if (Mathf.Approximately(m_currStopPosX, m_linesData[m_currLineIndex].endPos))
                        {
                            if (m_currLineIndex + 1 >= m_linesData.Count)
                            {
                                m_checkForAnimToEnd = true;
                            }
                            else
                            {
                                m_currLineIndex++;

                                // Resest index in each new line
                                m_currStopPointIndex = 0;

                                // Reset positions en each new line
                                m_rightPoint = m_linesData[m_currLineIndex].initPos;
                                m_leftPoint = m_linesData[m_currLineIndex].initPos - m_maskWidth * m_scaleFactorScreenRes;
                                m_topPoint = m_linesData[m_currLineIndex].topY;
                                m_botPoint = m_linesData[m_currLineIndex].botY;
                                m_leftPointColor = m_linesData[m_currLineIndex].initPos - m_colorFadeWidthDefault * m_scaleFactorScreenRes;

                                if (m_linesData[m_currLineIndex].midPos.Count < 1)
                                {
                                    m_currStopPosX = m_linesData[m_currLineIndex].endPos;
                                }
                                else
                                {
                                    m_currStopPosX = m_linesData[m_currLineIndex].midPos[m_currStopPointIndex];
                                }

                                m_timeToWait = m_timeToWaitInEachLineStop;
                            }
                        }
                        else
                        {
                            if (m_currStopPointIndex >= m_linesData[m_currLineIndex].midPos.Count)
                            {
                                m_currStopPosX = m_linesData[m_currLineIndex].endPos;
                            }
                            else
                            {
                                m_currStopPosX = m_linesData[m_currLineIndex].midPos[m_currStopPointIndex];
                                m_currStopPointIndex++;
                            }
                            m_timeToWait = m_timeToWaitInEachCharStop;
                        }
                        break;
                    case TextAnimSpeed.FAST:
                        if (Mathf.Approximately(m_leftPointColor, m_linesData[m_currLineIndex].endPos))
                        {
                            if (m_currLineIndex + 1 >= m_linesData.Count)
                            {
                                m_checkForAnimToEnd = true;
                            }
                            else
                            {
                                m_currLineIndex++;

                                // Reset positions en each new line
                                m_rightPoint = m_linesData[m_currLineIndex].initPos;
                                m_leftPoint = m_linesData[m_currLineIndex].initPos - m_maskWidth * m_scaleFactorScreenRes;
                                m_topPoint = m_linesData[m_currLineIndex].topY;
                                m_botPoint = m_linesData[m_currLineIndex].botY;
                                // The default colour-fade width is used here even in FAST mode.
                                m_leftPointColor = m_linesData[m_currLineIndex].initPos - m_colorFadeWidthDefault * m_scaleFactorScreenRes;

                                m_currStopPosX = m_linesData[m_currLineIndex].endPos;
                            }
                        }
                        else
                        {
                            m_currStopPosX = m_linesData[m_currLineIndex].endPos;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Per-frame step while MOVING. The leading edge moves alone until it is a mask width ahead
        /// or reaches the stop. Then m_leftPoint follows, and m_leftPointColor joins once it trails
        /// by more than the colour-fade width. When the colour-fade edge arrives, the sweep ends if
        /// flagged, or picks the next stop and waits.
        /// </summary>
        private void TextAnimation()
        {
            // The first confirm press switches to FAST and retargets at once; a second press snaps
            // to the end and returns before any movement.
            if (InputRewiredManager.Instance.A_ButtonPressed)
            {
                switch (m_textAnimSpeed)
                {
                    case TextAnimSpeed.DEFAULT:
                        m_textAnimSpeed = TextAnimSpeed.FAST;
                        m_maskFollowing = false;
                        m_colorFadeFollowing = false;
                        FindNextStopPoint();
                        break;
                    case TextAnimSpeed.FAST:
                        SetTextAnimEnded();
                        return;
                }
            }

            // Setup types of animations attribute
            float currSpeed = 0;
            float currWidth = m_maskWidth;
            float currCFWidth = 0;
            switch (m_textAnimSpeed)
            {
                case TextAnimSpeed.DEFAULT:
                    currSpeed = m_textAnimationDefaultSpeed;
                    currCFWidth = m_colorFadeWidthDefault;
                    break;
                case TextAnimSpeed.FAST:
                    currSpeed = m_textAnimationFastSpeed;
                    currCFWidth = m_colorFadeWidthFast;
                    break;
            }

            // Speeds are units per second on a 1920-wide screen. A speed of 1000 on a 1280-wide
            // screen gives scale 0.667, so at 60 fps each edge moves about 11 units per frame.
            currSpeed *= m_scaleFactorScreenRes * Time.deltaTime;
            currWidth *= m_scaleFactorScreenRes;
            currCFWidth *= m_scaleFactorScreenRes;


            if (!m_waitingInStopPos)
            {
                // Condition for mask following
                if (m_rightPoint - m_leftPoint > currWidth || m_rightPoint >= m_currStopPosX)
                {
                    m_maskFollowing = true;
                }

                // Condition for color fade following
                if (m_rightPoint - m_leftPointColor > currCFWidth || m_leftPoint >= m_currStopPosX)
                {
                    m_colorFadeFollowing = true;
                }

                if (m_maskFollowing)
                {
                    if (m_rightPoint < m_currStopPosX)
                    {
                        // Clamp keeps each edge from overshooting the stop; its lower bound of 0
                        // also lifts any negative edge to 0.
                        m_rightPoint = Mathf.Clamp(m_rightPoint + currSpeed, 0, m_currStopPosX);
                    }

                    if (m_leftPoint < m_currStopPosX)
                    {
                        m_leftPoint = Mathf.Clamp(m_leftPoint + currSpeed, 0, m_currStopPosX);
                    }

                    if (m_colorFadeFollowing)
                    {
                        if (m_leftPointColor < m_currStopPosX)
                        {
                            m_leftPointColor = Mathf.Clamp(m_leftPointColor + currSpeed, 0, m_currStopPosX);
                        }
                        else if (m_checkForAnimToEnd)
                        {
                            m_checkForAnimToEnd = false;
                            // Starts the completion handshake; the callback fires from a later
                            // Update.
                            TextAnimationEnded();
                        }
                        else
                        {
                            m_maskFollowing = false;
                            m_colorFadeFollowing = false;
                            FindNextStopPoint();

                            m_waitingInStopPos = true;
                            // Stops the speaker sound with fade-out at each stop unless the
                            // dialogue's second speaker is "MASTER"; the matching restart is in
                            // the waiting branch.
                            if (m_playSound && DialogueManager.Instance.SecondSpeaker != "MASTER")
                            {
                                m_speakerSoundEventInstance.stop(STOP_MODE.ALLOWFADEOUT);
                            }
                        }
                    }
                }
                else
                {
                    if (m_rightPoint < m_currStopPosX)
                    {
                        m_rightPoint = Mathf.Clamp(m_rightPoint + currSpeed, 0, m_currStopPosX);
                    }
                    else
                    {
                        m_maskFollowing = true;
                        m_colorFadeFollowing = true;
                    }
                }
            }
            else
            {
                // Counts up to m_timeToWait, the char or line wait chosen by FindNextStopPoint,
                // then resumes movement and restarts the sound under the same speaker rule.
                m_currTimeToWaitInEachStopPassed += Time.deltaTime;
                if (m_currTimeToWaitInEachStopPassed >= m_timeToWait)
                {
                    m_currTimeToWaitInEachStopPassed = 0;
                    m_waitingInStopPos = false;
                    if (m_playSound && DialogueManager.Instance.SecondSpeaker != "MASTER")
                    {
                        m_speakerSoundEventInstance.start();
                    }
                }
            }

            UpdateMaterialPositionValues();
        }

        private void SetTextAnimInit()
        {
            m_leftPoint = m_linesData[0].initPos - m_maskWidth * m_scaleFactorScreenRes;
            m_rightPoint = m_linesData[0].initPos;
            m_topPoint = m_linesData[0].topY;
            m_botPoint = m_linesData[0].botY;
            m_leftPointColor = m_linesData[0].initPos - m_colorFadeWidthDefault * m_scaleFactorScreenRes;

            m_currStopPointIndex = 0;
            m_currLineIndex = 0;
            m_currStopPosX = 0;

            m_maskFollowing = false;
            m_colorFadeFollowing = false;

            m_checkForAnimToEnd = false;
        }

        private void SetTextAnimEnded()
        {
            // Every horizontal edge goes to the last line's endPos and is pushed to the material
            // at once; the one-frame callback delay still applies.
            int lastLine = m_linesData.Count - 1;
            m_leftPoint = m_linesData[lastLine].endPos;
            m_rightPoint = m_linesData[lastLine].endPos;
            m_topPoint = m_linesData[lastLine].topY;
            m_botPoint = m_linesData[lastLine].botY;
            m_leftPointColor = m_linesData[lastLine].endPos;

            UpdateMaterialPositionValues();
            TextAnimationEnded();
        }

        /// <summary>
        /// The first call, from IDLE, only requests the wait. Update promotes it to WAITED next
        /// frame and calls again. That call resets the indices, sets ENDED and DEFAULT, invokes the
        /// callback and leaves the flag IDLE for the next sweep. In other states only the sound is
        /// stopped.
        /// </summary>
        private void TextAnimationEnded()
        {
            if (m_playSound)
            {
                m_speakerSoundEventInstance.stop(STOP_MODE.ALLOWFADEOUT);
            }

            // Set an frame IDLE before calling animation callback so that any UI can change setup positions in the meantime before PopUp starts
            if (m_waitBeforeStartingAnimation == WaitForOneFrame.IDLE)
            {
                m_waitBeforeStartingAnimation = WaitForOneFrame.CHANGE_TO_WAIT_FOR_1_FRAME;
            }
            else if (m_waitBeforeStartingAnimation == WaitForOneFrame.WAITED)
            {
                m_waitBeforeStartingAnimation = WaitForOneFrame.IDLE;

                m_currStopPointIndex = 0;
                m_currLineIndex = 0;
                m_currStopPosX = 0;

                m_textAnimState = TextAnimState.ENDED;
                m_textAnimSpeed = TextAnimSpeed.DEFAULT;

                if (animCompleteCallback != null)
                    animCompleteCallback();
            }
        }

        private void UpdateMaterialPositionValues()
        {
            // These property names must match those declared by the shader on the Text's material.
            m_text.material.SetFloat("_LeftPoint", m_leftPoint);
            m_text.material.SetFloat("_RightPoint", m_rightPoint);
            m_text.material.SetFloat("_TopPoint", m_topPoint);
            m_text.material.SetFloat("_BotPoint", m_botPoint);
            m_text.material.SetFloat("_LeftPointColor", m_leftPointColor);
        }

        private void UpdateMaterialColorValues()
        {
            m_text.material.SetColor("_MaskColorTint", m_maskColorTint);
            m_text.material.SetColor("_TextColor", m_textColor);
            // Keeps the Text component's own colour in step with the material's _TextColor.
            m_text.color = m_textColor;
        }

        private void UpdateMaterialTextures()
        {
            m_text.material.SetTexture("_MaskTex", m_maskTexture);
        }

        private void SetupTextMask()
        {
            // The values copied from the asset replace the field defaults before Start and any
            // sweep use them.
            m_maskTexture = m_textMaskRef.MaskTexture;
            m_shader = m_textMaskRef.Shader;
            m_textAnimationDefaultSpeed = m_textMaskRef.TextAnimationDefaultSpeed;
            m_textAnimationFastSpeed = m_textMaskRef.TextAnimationFastSpeed;
            m_timeToWaitInEachCharStop = m_textMaskRef.TimeToWaitInEachCharStop;
            m_timeToWaitInEachLineStop = m_textMaskRef.TimeToWaitInEachLineStop;
            m_maskWidth = m_textMaskRef.MaskWidth;
            m_colorFadeWidthDefault = m_textMaskRef.ColorFadeWidthDefault;
            m_colorFadeWidthFast = m_textMaskRef.ColorFadeWidthFast;
        }

        private void UpdateAspectRatio()
        {
            // A 3840-wide screen gives 2, doubling speeds and widths; screen height is not
            // considered.
            m_scaleFactorScreenRes = Screen.width / 1920f;
        }
    }
}
