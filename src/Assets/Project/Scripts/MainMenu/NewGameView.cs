/*
 * Runs the new-game passport screen of the main menu. It fades the passport in, then takes the
 * player through five steps: choose one of two photos, type a name, cycle through three pronouns,
 * pick a save mode, and sign, after which an intro video plays. An outside controller calls each
 * public step. Each step animates through nested DOTween OnComplete chains and reports the end
 * through an optional UIAnimComplete callback, so the caller should wait for that callback before
 * calling the next step. The fields m_genderMascSelected, m_pronounChosen, m_canSaveAnywhere and
 * m_newGameMenuViewState carry the choices and the view state from call to call, and the Back
 * methods reset them. The button prompts follow the active controller through the input manager
 * event subscribed in Awake, and the intro clip is prepared when the pronoun is confirmed so it
 * can play on signing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Polyglot;
using Unwilling.Transitions;
using static Unwilling.UI.UIExtensions;
using Unwilling.Utils;
using Rewired;
using UnityEngine.Video;

namespace Unwilling.Menu
{
    /// <summary>
    /// Every serialized reference is assigned in the inspector. Start must run before
    /// ShowMenuInterface, because Start caches m_bgMaterial and Init captures the pen origin that
    /// the hide and back steps return to.
    /// </summary>
    public class NewGameView : MonoBehaviour {
        #region Variables
        
        // Fade complete animation
        UIAnimComplete animComplete;

        // Background stuff

        [Header("Background images")]

        // Image of the background
        [SerializeField]
        private Image m_bgImage = null;

        // Image of the passport
        [SerializeField]
        private Image m_passportImage = null;

        // Material of the background (to apply a DG animation)
        private Material m_bgMaterial;

        // Buttons stuff
        
        [Header("Buttons feedback")]

        [SerializeField]
        private CanvasGroup m_confirmButtonsInterface = null;

        /// <summary>
        /// Index 0 is the confirm prompt image and index 1 the cancel prompt image.
        /// ChangeButtonsAppearance swaps their sprites for each controller type.
        /// </summary>
        [Header("Buttons")]
        [SerializeField]
        private List<Image> m_buttonsToChangeImage = new List<Image>();

        /// <summary>
        /// Needs at least four labels. Labels 0 and 1 show the keyboard key bound to "Interact
        /// Button". Labels 2 and 3 show the key bound to "Cancel Button", or "Esc" at a smaller
        /// font size while the name field is in use.
        /// </summary>
        [SerializeField]
        private List<Text> m_buttonsKeyCodeText = new List<Text>();

        /// <summary>
        /// Indexed by controller type as ChangeButtonsAppearance reads it: 0 keyboard, 1 XBOX, 2
        /// SONY, 3 NINTENDO. It must therefore hold four sprites.
        /// </summary>
        [SerializeField]
        private List<Sprite> m_confirmButtonSprites = new List<Sprite>();

        /// <summary>
        /// Same indexing as m_confirmButtonSprites (0 keyboard, 1 XBOX, 2 SONY, 3 NINTENDO),
        /// applied to the cancel prompt image.
        /// </summary>
        [SerializeField]
        private List<Sprite> m_cancelButtonSprites = new List<Sprite>();

        // Write name stuff
        
        [Header("New game options")]

        [SerializeField]
        private InputField m_inputNameField = null;

        // Caching to turn off and on the color and highlight
        private int m_currentInputIndex;

        /// <summary>
        /// Init only sets this placeholder's alpha to 0; none of the methods here fade it back in.
        /// </summary>
        [SerializeField]
        private Text m_placeholderInputNameText = null;

        /// <summary>
        /// Faded in when name entry starts (ConfirmRepresentation, BackToWriteName) and faded out
        /// when the name is confirmed or the player goes back.
        /// </summary>
        [SerializeField]
        private Image m_nameBoxHighlightImage = null;
        
        // Enum to check the pronoun currently selected
        [Header("Pronoun stuff")]
        
        private PlayerPronoun m_pronounChosen = PlayerPronoun.WOMAN;

        /// <summary>
        /// Visible only during the pronoun step: faded in by ConfirmNameWritten and
        /// BackToChoosePronoun, faded out by ConfirmPronoun and BackToWriteName.
        /// </summary>
        [SerializeField]
        private Image m_pronounBoxHighlightImage = null;

        /// <summary>
        /// Faded in and out together with the pronoun highlight. Init sets the alpha of entries 0
        /// and 1 directly, so at least two are required.
        /// </summary>
        [SerializeField]
        private Image[] m_leftRightArrows = null;

        /// <summary>
        /// MovePronounToTheLeft pulses entry 1 and MovePronounToTheRight pulses entry 0. Each pulse
        /// scales to 1.3 and yoyos back, two loops of 0.15 s.
        /// </summary>
        [SerializeField]
        private RectTransform[] m_leftRightArrowsRectTrans = null;

        // Save stuff
        [Header("Save mode stuff")]
        
        [SerializeField]
        private Text m_saveOption1Text = null;

        /// <summary>
        /// In ShowMenuInterface this is the last of the parallel 0.3 s fades, and its completion
        /// ends the whole show sequence.
        /// </summary>
        [SerializeField]
        private Text m_saveOption2Text = null;

        /// <summary>
        /// Highlighted while m_canSaveAnywhere is false, which is the default after every reset.
        /// </summary>
        [SerializeField]
        private Image m_save1HighlightBox = null;

        /// <summary>
        /// Highlighted while m_canSaveAnywhere is true.
        /// </summary>
        [SerializeField]
        private Image m_save2HighlightBox = null;

        /// <summary>
        /// Tick shown by ConfirmSaveMethod when save option 1 is chosen. It is cleared by the back
        /// and hide methods.
        /// </summary>
        [SerializeField]
        private Text m_saveBox1Mark = null;

        /// <summary>
        /// Tick shown by ConfirmSaveMethod when save option 2 (m_canSaveAnywhere true) is chosen.
        /// </summary>
        [SerializeField]
        private Text m_saveBox2Mark = null;

        /// <summary>
        /// This label and the two after it are faded in by ShowMenuInterface and faded out by
        /// HideNewGameInterface, always together.
        /// </summary>
        [SerializeField]
        private Text m_nameText = null;

        [SerializeField]
        private Text m_pronounText = null;

        [SerializeField]
        private Text m_saveModeText = null;

        // Sign stuff

        [Header("Sign")]
        
        [SerializeField]
        private Animator m_penAnimator = null;

        /// <summary>
        /// Receives the same "Sign" trigger as m_penAnimator in the same frame, so the two
        /// animations start together.
        /// </summary>
        [SerializeField]
        private Animator m_signImageAnimator = null;

        /// <summary>
        /// Starts at alpha 0 from Init. Two seconds after signing it fades in over 0.4 s while
        /// scaling to 1 with an OutBack overshoot.
        /// </summary>
        [SerializeField]
        private Image m_townSealImage = null;

        // Necessary transforms
        [Header("Animation Keypoint Helpers")]

        [SerializeField]
        private RectTransform m_penRectTrans = null;
        /// <summary>
        /// World position of the pen, captured once in Init. HideNewGameInterface and
        /// BackToChooseRepresentation tween the pen back here.
        /// </summary>
        private Vector3 m_initPenRectTrans;

        /// <summary>
        /// Where the pen waits while the name box is active. MovePenToTheCaret also returns the pen
        /// here when the name is empty.
        /// </summary>
        [SerializeField]
        private RectTransform m_penNameBoxInitPosition = null;

        /// <summary>
        /// Pen target during the pronoun step.
        /// </summary>
        [SerializeField]
        private RectTransform m_penPronounInitPosition = null;

        /// <summary>
        /// Pen target while save option 1 is highlighted.
        /// </summary>
        [SerializeField]
        private RectTransform m_penSaveBox1 = null;

        /// <summary>
        /// Pen target while save option 2 is highlighted.
        /// </summary>
        [SerializeField]
        private RectTransform m_penSaveBox2 = null;

        /// <summary>
        /// Pen target once a save mode is confirmed. Signing starts from here.
        /// </summary>
        [SerializeField]
        private RectTransform m_penSignPosition = null;

        /// <summary>
        /// ConfirmRepresentation fades m_arthurPhotoImage out when m_genderMascSelected is false.
        /// m_femthurPhotoImage fades out when it is true.
        /// </summary>
        [Header("Photos")]
        
        [SerializeField]
        private Image m_arthurPhotoImage = null;

        /// <summary>
        /// Hidden during every photo swap and shown again at the end. Its sibling index is set to 1
        /// after the moving frame takes index 0, so the highlight draws above that frame.
        /// </summary>
        [SerializeField]
        private Image m_photoHighlight = null;

        /// <summary>
        /// Faded out by ConfirmRepresentation when m_genderMascSelected is true.
        /// </summary>
        [SerializeField]
        private Image m_femthurPhotoImage = null;

        /// <summary>
        /// True if masc photo is on the carnet, false if it's femme photo on the carnet
        /// </summary>
        private bool m_genderMascSelected = false;

        /// <summary>
        /// True if you can save anywhere, this affects what texts appear at the end
        /// </summary>
        private bool m_canSaveAnywhere = false;

        /// <summary>
        /// Two photo frames. ShowMenuInterface and BackToChooseRepresentation put frame 0 in carnet
        /// slot 0 and frame 1 in slot 1, which matches m_genderMascSelected being false.
        /// </summary>
        [SerializeField]
        private List<RectTransform> m_photoRectTrans = new List<RectTransform>();

        /// <summary>
        /// Two resting slots. When false, frame 0 sits in slot 0. When true, frame 1 sits in slot
        /// 0. In both cases ConfirmRepresentation moves the frame in slot 1 out to keypoint 4, so
        /// slot 0 holds the photo that is kept.
        /// </summary>
        [SerializeField]
        private List<RectTransform> m_carnetPhotoPositions = new List<RectTransform>();

        /// <summary>
        /// Needs at least five points. Points 0 and 1 are the waypoints of a right swap, 2 and 3
        /// those of a left swap, and 4 is where the unchosen frame leaves in ConfirmRepresentation.
        /// </summary>
        [SerializeField]
        private List<RectTransform> m_photoAnimationKeypoints = new List<RectTransform>();

        /// <summary>
        /// Duration in seconds of one leg of a photo move. A swap goes out to a waypoint and then
        /// into a slot, so the frames travel for 0.6 s before the highlight returns.
        /// </summary>
        private float m_movementAnimationSpeed = 0.3f;

        [SerializeField]
        private float m_noHighlightScale = 1f;

        [SerializeField]
        private float m_highlightScale = 1.28f;

        /// <summary>
        /// Passport labels faded in after the passport image and faded out just before it.
        /// </summary>
        [SerializeField]
        private List<Text> m_passportTexts = new List<Text>();

        /// <summary>
        /// Three texts. Only the one at index m_pronounChosen % 3 is visible at a time; the methods
        /// fade the old one out and the new one in.
        /// </summary>
        [SerializeField]
        private List<Text> m_pronounTexts = new List<Text>();

        /// <summary>
        /// Keys are set by SetPronounsTexts. Entry k ends up with the key of pronoun k, matching
        /// m_pronounTexts index k.
        /// </summary>
        [SerializeField]
        private List<LocalizedText> m_pronounLocalizedTexts = new List<LocalizedText>();

        /// <summary>
        /// Three rects cycled through the display slots. The pronoun methods send rect (pronoun +
        /// i) % 3 to slot i.
        /// </summary>
        [SerializeField]
        private List<RectTransform> m_rectTextsToMove = new List<RectTransform>();

        /// <summary>
        /// Slot 0 is the position of the visible pronoun. Example: for NOGENDER (2), rects 2, 0 and
        /// 1 go to slots 0, 1 and 2.
        /// </summary>
        [SerializeField]
        private List<RectTransform> m_positionsToDisplace = new List<RectTransform>();

        /// <summary>
        /// Seconds for the background shader threshold and passport image fades in
        /// ShowMenuInterface. The rest of that sequence starts after it.
        /// </summary>
        private float m_fadeDuration = 0.5f;

        [SerializeField]
        private CanvasGroup m_basePassportImage = null;

        /// <summary>
        /// Enter key image shown in place of labels 0 and 1 while the name field takes keyboard
        /// input.
        /// </summary>
        [SerializeField]
        private Image m_enterButtonImage = null;
        
        // To control the game rewired manager
        private Player m_player;
        /// <summary>
        /// Last state passed to ChangeButtonsAppearance. ConfirmRepresentation and
        /// ConfirmNameWritten read it to decide whether keyboard labels are shown.
        /// </summary>
        private Unwilling.Input.InputRewiredManager.InterfaceState m_interfaceControllerState;

        // Type of menu
        private NewGameMenuViewState m_newGameMenuViewState;
        private int m_seletedOptionIndex;
        
        /// <summary>
        /// FMOD event played at the start of SignAndStartGame.
        /// </summary>
        [Header("Sounds")]
        [SerializeField]
        [FMODUnity.EventRef]
        private string m_signSound;
        /// <summary>
        /// FMOD event played two seconds after signing, when the seal appears.
        /// </summary>
        [SerializeField]
        [FMODUnity.EventRef]
        private string m_stampSound;

        /// <summary>
        /// The video is shown by setting this group's alpha to 1 behind a fade to black, and hidden
        /// by setting it back to 0.
        /// </summary>
        [Header("Intro Videos")]
        
        [SerializeField]
        private CanvasGroup m_videoCanvasGroup = null;
        [SerializeField]
        private RawImage m_rawImageForVideo = null;
        /// <summary>
        /// Its clip is chosen and preparation starts in ConfirmPronoun, well before
        /// SignAndStartGame needs it.
        /// </summary>
        [SerializeField]
        private VideoPlayer m_videoPlayer = null;
        /// <summary>
        /// Indexed by PlayerPronoun value: 0 WOMAN, 1 MAN, 2 NOGENDER. It must hold three clips for
        /// the Spanish branch of ConfirmPronoun.
        /// </summary>
        [SerializeField]
        private List<VideoClip> m_videoClipsES = new List<VideoClip>();
        /// <summary>
        /// Only entry 0 is used. It is played for every pronoun in English and in any language
        /// other than Spanish.
        /// </summary>
        [SerializeField]
        private List<VideoClip> m_videoClipsEN = new List<VideoClip>();
        /// <summary>
        /// Prompt faded in and out by ShowSkipVideo. Init starts it at alpha 0.
        /// </summary>
        [SerializeField]
        private CanvasGroup m_skipIntroCanvasGroup = null;
        /// <summary>
        /// Callback handed to SignAndStartGame. It runs after the final fade to black, either when
        /// the fixed wait ends or when the video is skipped.
        /// </summary>
        UIAnimComplete videoFinishesPlaying;
        /// <summary>
        /// Set when the screen reached black on signing before the clip had finished preparing.
        /// LaunchVideo plays the clip only when this is set.
        /// </summary>
        private bool m_checkPreaparingVideoReached = false;
        /// <summary>
        /// Once true, the 59 second timer skips its own fade and callback, so a skip does not also
        /// trigger the timed ending.
        /// </summary>
        private bool m_isVideoSkiped = false;
        
        /// <summary>
        /// Kept in a field so OnDestroy can remove the same delegate instance that Start added to
        /// prepareCompleted.
        /// </summary>
        private VideoPlayer.EventHandler m_videoPrepared;
        #endregion

        #region Properties

        /// <summary>
        /// The name currently written
        /// </summary>
        public string PlayerNameText {
            // Each edit passes through ValidateInputField, so after an edit this returns text
            // already filtered by RemoveSpecialCharacters.
            get { return m_inputNameField.text; }
        }

        /// <summary>
        /// If the input field is selected right now
        /// </summary>
        public bool IsInputNameFieldSelected {
            // True while the input field has keyboard focus, which ActivateInputField gives it in
            // ConfirmRepresentation and BackToWriteName.
            get { return m_inputNameField.isFocused; } 
        }

        #endregion
        #region Monobehaviour

        /// <summary>
        /// The handler is added in Awake and removed in OnDestroy, so it stays active while the
        /// object is disabled. Later controller changes keep updating the prompts.
        /// </summary>
        void Awake()
        {
            // Subscribe to the interface button changes
            Unwilling.Input.InputRewiredManager.EvChangeInterfaceButtons += ChangeButtonsAppearance;
        }

        // Use this for initialization
        void Start()
        {
            // Set the initial values
            m_videoPrepared = LaunchVideo;
            // When preparation ends, LaunchVideo decides whether playback should start.
            m_videoPlayer.prepareCompleted += m_videoPrepared;
            // Init hides every element by alpha, records the pen origin, and sets the prompts for
            // the current controller.
            Init();
            // Save the material to apply shader changes
            m_bgMaterial = m_bgImage.material;
        }

        // Update is called once per frame
        void Update()
        {
        }

        /// <summary>
        /// A fresh listener is added on every enable. OnDisable removes it, so listeners do not
        /// pile up across enable and disable cycles.
        /// </summary>
        void OnEnable() {
            // Detect selection of new elements pressing
            m_inputNameField.onValueChanged.AddListener((string str) =>
            {
                // Replaces the new value with the filtered one as it is typed.
                ValidateInputField(m_inputNameField, str);
            });
        }

        void OnDisable() {
            // RemoveAllListeners clears only listeners added at runtime, such as the one added in
            // OnEnable, not those set in the inspector.
            m_inputNameField.onValueChanged.RemoveAllListeners();
        }

        void OnDestroy() {
            // Unhooks the prepare handler using the stored delegate so the player no longer calls
            // into a destroyed view.
            m_videoPlayer.prepareCompleted -= m_videoPrepared;
            // Unsubscribe to the iterface button changes
            Unwilling.Input.InputRewiredManager.EvChangeInterfaceButtons -= ChangeButtonsAppearance;
        }
        #endregion
        #region Public methods

        // The first animation to show the menu for a new game
        public void ShowMenuInterface(UIAnimComplete callback) {
            // The callback is called at the end with no null check, so callers of
            // ShowMenuInterface must pass one.
            animComplete = callback;
            // Fade background
            m_bgMaterial.DOFloat(0f, "_Threshold", m_fadeDuration).SetEase(Ease.InOutSine);
            // Fade passport image 
            m_passportImage.DOFade(1f, m_fadeDuration).SetEase(Ease.InOutSine).OnComplete(() => {
                // Runs after the passport has faded in. All the following fades and moves run in
                // parallel, each lasting 0.3 s.
                for (int i = 0; i < m_passportTexts.Count; i++) {
                    m_passportTexts[i].DOFade(1f, 0.3f).SetEase(Ease.InOutSine);
                }

                // Fades in the name the player types. HideNewGameInterface fades this back to 0
                // before clearing the text.
                m_inputNameField.textComponent.DOFade(1f, 0.3f).SetEase(Ease.InOutSine);
                // Movement of the photos
                m_photoRectTrans[0].DOMove(m_carnetPhotoPositions[0].position, m_movementAnimationSpeed).SetEase(Ease.InOutSine);
                // Frames go to their default slots, matching m_genderMascSelected being false.
                m_photoRectTrans[1].DOMove(m_carnetPhotoPositions[1].position, m_movementAnimationSpeed).SetEase(Ease.InOutSine);
                // Fade in the both photos
                m_arthurPhotoImage.DOFade(1f, 0.3f).SetEase(Ease.InOutSine);
                m_femthurPhotoImage.DOFade(1f, 0.3f).SetEase(Ease.InOutSine);
                // Fade in the photo highlight
                m_photoHighlight.DOFade(1f, 0.3f).SetEase(Ease.InOutSine);
                // Fade in the save section
                m_saveOption1Text.DOFade(1f, 0.3f).SetEase(Ease.InOutSine);
                // Fade in the writings of the name, representation and save section
                m_nameText.DOFade(1f, 0.3f);
                m_pronounText.DOFade(1f, 0.3f);
                m_saveModeText.DOFade(1f, 0.3f);
                // The completion of this last parallel fade ends the sequence, about 0.8 s after
                // the call (0.5 s passport plus 0.3 s).
                m_saveOption2Text.DOFade(1f, 0.3f).SetEase(Ease.InOutSine).OnComplete(()=> {
                    m_confirmButtonsInterface.DOFade(1f, 0.3f);
                    // SHOWN is the only state MovePenToTheCaret accepts, so the pen can follow the
                    // caret only from here on.
                    m_newGameMenuViewState = NewGameMenuViewState.SHOWN;
                    animComplete();
                });
            });

        }
        // The animation to hide the menu in the new game selection
        public void HideNewGameInterface(UIAnimComplete callback) {
            // Like ShowMenuInterface, the stored callback is invoked without a null check and must
            // be supplied.
            animComplete = callback;
            // INTRANSITION stops MovePenToTheCaret from pulling the pen back while it heads home.
            m_newGameMenuViewState = NewGameMenuViewState.INTRANSITION;
            m_genderMascSelected = false;
            m_canSaveAnywhere = false;
            // Each group waits for the one before it: first the pen, then the save section, then
            // the highlights, then the photos, and last the passport.
            m_penRectTrans.DOMove(m_initPenRectTrans, 0.3f).SetEase(Ease.InOutSine).OnComplete(()=> {
                m_confirmButtonsInterface.DOFade(0f, 0.3f);
                // Fade out all this texts
                m_saveBox1Mark.DOFade(0f, 0.3f).SetEase(Ease.InOutSine);
                m_saveBox2Mark.DOFade(0f, 0.3f).SetEase(Ease.InOutSine);
                m_saveOption1Text.DOFade(0f, 0.3f).SetEase(Ease.InOutSine);
                m_saveOption2Text.DOFade(0f, 0.3f).SetEase(Ease.InOutSine).OnComplete(()=> {
                    m_inputNameField.textComponent.DOFade(0f, 0.3f).SetEase(Ease.InOutSine).OnComplete(()=> {
                        // The text is cleared only after the name has faded out, so it stays
                        // visible during the fade and is empty at the next show.
                        m_inputNameField.text = string.Empty;
                    });
                    // Deactivate the field
                    m_inputNameField.DeactivateInputField();
                    m_nameBoxHighlightImage.DOFade(0f, 0.3f).SetEase(Ease.InOutSine);
                    m_save1HighlightBox.DOFade(0f, 0.3f).SetEase(Ease.InOutSine);
                    m_save2HighlightBox.DOFade(0f, 0.3f).SetEase(Ease.InOutSine);
                    // Fade out the writings of the name, representation and save section
                    m_nameText.DOFade(0f, 0.3f);
                    m_pronounText.DOFade(0f, 0.3f);
                    m_saveModeText.DOFade(0f, 0.3f);
                    // The photos fade only after the highlight is gone.
                    m_photoHighlight.DOFade(0f, 0.3f).SetEase(Ease.InOutSine).OnComplete(()=> {
                        m_arthurPhotoImage.DOFade(0f, 0.3f).SetEase(Ease.InOutSine);
                        m_femthurPhotoImage.DOFade(0f, 0.3f).SetEase(Ease.InOutSine).OnComplete(()=> {
                            // Restores the default stacking (frame 1 at index 0, highlight at
                            // index 1), as BackToChooseRepresentation also does, so the next show
                            // starts with the same draw order.
                            m_photoRectTrans[1].transform.SetSiblingIndex(0);
                            m_photoHighlight.transform.SetSiblingIndex(1);
                            for (int i = 0; i < m_passportTexts.Count; i++) {
                                m_passportTexts[i].DOFade(0f, 0.3f).SetEase(Ease.InOutSine);
                            }
                            m_passportImage.DOFade(0f, 0.3f).SetEase(Ease.InOutSine).OnComplete(()=> {
                                // HIDDEN is set just before the callback, about 1.8 s after the
                                // call (six chained 0.3 s steps).
                                m_newGameMenuViewState = NewGameMenuViewState.HIDDEN;
                                animComplete();
                            });
                        });
                    });
                });
            });
        }

        // Stuff for the selection of the representation
        #region Representation Methods

        /// <summary>
        /// Direction of the movements for the photo frame
        /// </summary>
        /// <param name="callback"></param>
        public void SelectOtherGenderRight(UIAnimComplete callback = null) {
            // Check if masc photo is on the carnet
            if (m_genderMascSelected) {
                // Fade white
                m_photoHighlight.DOFade(0f, 0.1f).OnComplete(() => {
                    // Movement of the photos
                    m_photoRectTrans[1].DOMove(m_photoAnimationKeypoints[0].position, m_movementAnimationSpeed).SetEase(Ease.InOutSine).OnComplete(()=> {
                        // Sibling index 0 draws the frame behind everything else under the same
                        // parent. The highlight goes to index 1 just above it, so the frame headed
                        // for slot 1 ends up underneath.
                        m_photoRectTrans[1].transform.SetSiblingIndex(0);
                        m_photoHighlight.transform.SetSiblingIndex(1);
                        m_photoRectTrans[1].DOMove(m_carnetPhotoPositions[1].position, m_movementAnimationSpeed).SetEase(Ease.InOutSine);
                    });
                    m_photoRectTrans[0].DOMove(m_photoAnimationKeypoints[1].position, m_movementAnimationSpeed).SetEase(Ease.InOutSine).OnComplete(()=> {
                        m_photoRectTrans[0].DOMove(m_carnetPhotoPositions[0].position, m_movementAnimationSpeed).SetEase(Ease.InOutSine).OnComplete(()=> {
                            m_photoHighlight.DOFade(1f, 0.3f).SetEase(Ease.InOutSine).OnComplete(()=> {
                                if (callback != null) {
                                    callback();
                                }
                                // The flip happens here, after the callback, once the whole swap
                                // has finished.
                                m_genderMascSelected = !m_genderMascSelected;
                            });
                        });
                    });
                });
            }
            else {
                // Fade white
                m_photoHighlight.DOFade(0f, 0.1f).OnComplete(() => {
                    // Movement of the photos
                    m_photoRectTrans[0].DOMove(m_photoAnimationKeypoints[0].position, m_movementAnimationSpeed).SetEase(Ease.InOutSine).OnComplete(()=> {
                        // Same layering step as the masc branch, applied to frame 0, which is the
                        // one heading for slot 1 in this case.
                        m_photoRectTrans[0].transform.SetSiblingIndex(0);
                        m_photoHighlight.transform.SetSiblingIndex(1);
                        m_photoRectTrans[0].GetComponent<RectTransform>().DOMove(m_carnetPhotoPositions[1].position, m_movementAnimationSpeed).SetEase(Ease.InOutSine);
                    });
                    m_photoRectTrans[1].DOMove(m_photoAnimationKeypoints[1].position, m_movementAnimationSpeed).SetEase(Ease.InOutSine).OnComplete(()=> {
                        m_photoRectTrans[1].DOMove(m_carnetPhotoPositions[0].position, m_movementAnimationSpeed).SetEase(Ease.InOutSine).OnComplete(()=> {
                            m_photoHighlight.DOFade(1f, 0.3f).SetEase(Ease.InOutSine).OnComplete(()=> {
                                if (callback != null) {
                                    callback();
                                }
                                // The flip comes after the callback here as well.
                                m_genderMascSelected = !m_genderMascSelected;
                            });
                        });
                    });
                });
            }

            
        }

        // Direction of the movements for the photo frame
        public void SelectOtherGenderLeft(UIAnimComplete callback = null) {
            // Check if masc photo is on the carnet
            if (m_genderMascSelected) {
                // Fade white
                m_photoHighlight.DOFade(0f, 0.1f).OnComplete(() => {
                    // Movement of the photos
                    m_photoRectTrans[1].GetComponent<RectTransform>().DOMove(m_photoAnimationKeypoints[2].position, m_movementAnimationSpeed).SetEase(Ease.InOutSine).OnComplete(()=> {
                        // The frame heading for slot 1 is sent to the back so it moves behind the
                        // highlight.
                        m_photoRectTrans[1].transform.SetSiblingIndex(0);
                        m_photoHighlight.transform.SetSiblingIndex(1);
                        m_photoRectTrans[1].GetComponent<RectTransform>().DOMove(m_carnetPhotoPositions[1].position, m_movementAnimationSpeed).SetEase(Ease.InOutSine);
                    });
                    m_photoRectTrans[0].GetComponent<RectTransform>().DOMove(m_photoAnimationKeypoints[3].position, m_movementAnimationSpeed).SetEase(Ease.InOutSine).OnComplete(()=> {
                        m_photoRectTrans[0].GetComponent<RectTransform>().DOMove(m_carnetPhotoPositions[0].position, m_movementAnimationSpeed).SetEase(Ease.InOutSine).OnComplete(()=> {
                            m_photoHighlight.DOFade(1f, 0.3f).SetEase(Ease.InOutSine).OnComplete(()=> {
                                if (callback != null) {
                                    callback();
                                }
                                // The flag flips only after the callback has run.
                                m_genderMascSelected = !m_genderMascSelected;
                            });
                        });
                    });
                });
            }
            else {
                // Fade white
                m_photoHighlight.DOFade(0f, 0.1f).OnComplete(() => {
                    // Movement of the photos
                    m_photoRectTrans[0].GetComponent<RectTransform>().DOMove(m_photoAnimationKeypoints[2].position, m_movementAnimationSpeed).SetEase(Ease.InOutSine).OnComplete(()=> {
                        // Frame 0 leaves slot 0 in this branch, so it is the one sent behind.
                        m_photoRectTrans[0].transform.SetSiblingIndex(0);
                        m_photoHighlight.transform.SetSiblingIndex(1);
                        m_photoRectTrans[0].GetComponent<RectTransform>().DOMove(m_carnetPhotoPositions[1].position, m_movementAnimationSpeed).SetEase(Ease.InOutSine);
                    });
                    m_photoRectTrans[1].GetComponent<RectTransform>().DOMove(m_photoAnimationKeypoints[3].position, m_movementAnimationSpeed).SetEase(Ease.InOutSine).OnComplete(()=> {
                        m_photoRectTrans[1].GetComponent<RectTransform>().DOMove(m_carnetPhotoPositions[0].position, m_movementAnimationSpeed).SetEase(Ease.InOutSine).OnComplete(()=> {
                            m_photoHighlight.DOFade(1f, 0.3f).SetEase(Ease.InOutSine).OnComplete(()=> {
                                if (callback != null) {
                                    callback();
                                }
                                // The flag flips only after the callback has run.
                                m_genderMascSelected = !m_genderMascSelected;
                            });
                        });
                    });
                });
            }
        }

        // Confirm the representation
        public void ConfirmRepresentation(UIAnimComplete callback = null) {
            // Fade white
            m_photoHighlight.DOFade(0f, 0.3f).OnComplete(()=> {
                // Movement of the photos
                if (m_genderMascSelected) {
                    // Example: when true, frame 0 sits in slot 1, so frame 0 leaves while
                    // m_femthurPhotoImage fades.
                    m_femthurPhotoImage.DOFade(0f, 0.5f).SetEase(Ease.InOutSine);
                    m_photoRectTrans[0].GetComponent<RectTransform>().DOMove(m_photoAnimationKeypoints[4].position, 0.5f).SetEase(Ease.InOutSine);
                }
                else {
                    // When false, frame 1 sits in slot 1 and leaves while m_arthurPhotoImage
                    // fades.
                    m_arthurPhotoImage.DOFade(0f, 0.5f).SetEase(Ease.InOutSine);
                    m_photoRectTrans[1].GetComponent<RectTransform>().DOMove(m_photoAnimationKeypoints[4].position, 0.5f).SetEase(Ease.InOutSine);
                }
            });

            // The 0.8 s delay runs alongside the fade chain above (0.3 s highlight fade plus 0.5 s
            // exit), so the pen starts moving as the frame finishes leaving.
            DOTween.Sequence().AppendInterval(0.8f).AppendCallback(()=> {
                // Pen goes to write position
                m_penRectTrans.DOMove(m_penNameBoxInitPosition.position, 0.6f).SetEase(Ease.InOutSine).OnComplete(() => {
                    m_nameBoxHighlightImage.DOFade(1f, 0.5f).SetEase(Ease.InOutSine).OnComplete(()=> {
                        // On keyboard, Enter confirms the name and Esc cancels it, so the cancel
                        // labels read "Esc" at size 35, the interact labels hide, and the enter
                        // image shows.
                        if (m_interfaceControllerState == Unwilling.Input.InputRewiredManager.InterfaceState.KEYBOARD) {
                            m_buttonsKeyCodeText[2].text = "Esc";
                            m_buttonsKeyCodeText[3].text = "Esc";
                            m_buttonsKeyCodeText[2].fontSize = 35;
                            m_buttonsKeyCodeText[3].fontSize = 35;
                            m_buttonsKeyCodeText[0].DOFade(0f, 0.1f);
                            m_buttonsKeyCodeText[1].DOFade(0f, 0.1f);
                            m_enterButtonImage.DOFade(1f, 0.1f);
                        }
                        // The callback runs before the field is activated.
                        if (callback != null) {
                            callback();
                        }
                        // Reactivate input field
                        m_inputNameField.enabled = true;
                        m_inputNameField.ActivateInputField();
                        m_inputNameField.Select();
                    });
                });
            });
        }
        #endregion

        #region Name Methods

        // Select the input field
        public void FocusNameInputField() {
            // Gives the field UI selection again without resetting the pen or the highlight.
            m_inputNameField.Select();
        }

        /// <summary>
        /// Moves the pen to follow the end of the typed name, but only in the SHOWN state. With an
        /// empty name the pen goes back to the name box start.
        /// </summary>
        public void MovePenToTheCaret() {
            // Nothing happens during transitions or while hidden, so the pen cannot be pulled away
            // mid-animation.
            if (m_inputNameField.text.Length > 0 && m_newGameMenuViewState == NewGameMenuViewState.SHOWN) {
                // The cached generator holds four vertices per rendered character. Character k
                // uses vertices 4k to 4k+3, so the last character of "Ana" (k = 2) starts at
                // vertex 8.
                TextGenerator textGen = m_inputNameField.textComponent.cachedTextGenerator;
                
                // If we are on the end of text
                if (m_currentInputIndex < m_inputNameField.text.Length) {
                    // Uses vertex 2 of the last character's quad (vertex 10 for a three-letter
                    // name). The pen only moves when the generator already has that many vertices;
                    // otherwise just the length is recorded.
                    if ((m_inputNameField.text.Length - 1) * 4 + 2 < textGen.verts.Count) {
                        // The x comes from the text vertex plus the pen width plus 32. The y is
                        // fixed at the pen height plus 8, so the pen moves only along the line in
                        // local space.
                        m_penRectTrans.DOLocalMove(new Vector3(textGen.verts[(m_inputNameField.text.Length - 1) * 4 + 2].position.x + m_penRectTrans.rect.width + 32, m_penRectTrans.rect.height + 8, 0), 0.1f).SetEase(Ease.InOutSine);
                    }
                    m_currentInputIndex = m_inputNameField.text.Length;
                    
                }
                else {
                    // After a deletion the pen uses the first vertex of the now-last character.
                    m_penRectTrans.DOLocalMove(new Vector3(textGen.verts[(m_inputNameField.text.Length - 1) * 4].position.x + m_penRectTrans.rect.width + 32, m_penRectTrans.rect.height + 8, 0), 0.1f).SetEase(Ease.InOutSine);
                    m_currentInputIndex = m_inputNameField.text.Length;
                }
            }
            else if (m_newGameMenuViewState == NewGameMenuViewState.SHOWN) {
                // The name is empty, so the pen goes back to its starting place in the name box.
                m_penRectTrans.DOMove(m_penNameBoxInitPosition.position, 0.6f).SetEase(Ease.InOutSine);
            }

        }

        /// <summary>
        /// Ends name entry and sets up the pronoun step with WOMAN selected. The callback fires
        /// when the pen reaches the pronoun position, about 1.3 s later (0.5 s fade, 0.4 s wait,
        /// 0.4 s move).
        /// </summary>
        public void ConfirmNameWritten(UIAnimComplete callback = null) {
            // Deactivate the field
            m_inputNameField.DeactivateInputField();
            m_nameBoxHighlightImage.DOFade(0f, 0.5f).SetEase(Ease.InOutSine).OnComplete(()=> {
                DOTween.Sequence().AppendInterval(0.4f).AppendCallback(()=> {
                    // Disabling the field here is what makes ChangeButtonsAppearance show the
                    // bound keys instead of "Esc".
                    m_inputNameField.enabled = false;
                    m_pronounBoxHighlightImage.DOFade(1f, 0.5f).SetEase(Ease.InOutSine);
                    for (int i = 0; i < m_leftRightArrows.Length; i++) {
                        m_leftRightArrows[i].DOFade(1f, 0.5f).SetEase(Ease.InOutSine);
                    }
                    // Keys are reset for index 0 and the rects are laid out with rect i in slot i,
                    // which is the layout for pronoun 0.
                    SetPronounsTexts(0);
                    m_pronounChosen = PlayerPronoun.WOMAN;
                    for (int i = 0; i < m_rectTextsToMove.Count; i++) {
                        // Indexes m_positionsToDisplace with the same i, so the two lists must be
                        // the same length.
                        m_rectTextsToMove[i].DOLocalMove(m_positionsToDisplace[i].localPosition, 0.1f).SetEase(Ease.InOutSine);
                    }
                    m_pronounTexts[0].DOFade(1f, 0.4f).SetEase(Ease.InOutSine);
                // Change key code text
                    m_buttonsKeyCodeText[0].text = m_player.controllers.maps.GetFirstButtonMapWithAction(ControllerType.Keyboard, "Interact Button", true).keyCode.ToString();
                    m_buttonsKeyCodeText[1].text = m_player.controllers.maps.GetFirstButtonMapWithAction(ControllerType.Keyboard, "Interact Button", true).keyCode.ToString();
                    m_buttonsKeyCodeText[2].text = m_player.controllers.maps.GetFirstButtonMapWithAction(ControllerType.Keyboard, "Cancel Button", true).keyCode.ToString();
                    m_buttonsKeyCodeText[3].text = m_player.controllers.maps.GetFirstButtonMapWithAction(ControllerType.Keyboard, "Cancel Button", true).keyCode.ToString();
                    m_buttonsKeyCodeText[2].fontSize = 45;
                    m_buttonsKeyCodeText[3].fontSize = 45;
                // Only show the key codes on the keyboard controller
                    if (m_interfaceControllerState == Unwilling.Input.InputRewiredManager.InterfaceState.KEYBOARD) {
                        m_buttonsKeyCodeText[0].DOFade(1f, 0.1f);
                        m_buttonsKeyCodeText[1].DOFade(1f, 0.1f);
                    }
                    else {
                        m_buttonsKeyCodeText[0].DOFade(0f, 0.1f);
                        m_buttonsKeyCodeText[1].DOFade(0f, 0.1f);
                    }
                    // The enter image belongs to name entry only, so it is hidden on every
                    // controller.
                    m_enterButtonImage.DOFade(0f, 0.1f);
                    // Have the pen ready to move to pronoun
                    m_penRectTrans.DOMove(m_penPronounInitPosition.position, 0.4f).SetEase(Ease.InOutSine).OnComplete(() => {
                        if (callback != null) {
                            callback();
                        }
                    });
                });
            });
        }

        // Go back to choose the representation
        public void BackToChooseRepresentation(UIAnimComplete callback = null) {
            // Goes from name entry back to the photo choice. It clears the name, resets the photo
            // choice to false, and restores both photos to their default slots. The callback runs
            // after the photos land and the state is SHOWN again.
            animComplete = callback;
            // INTRANSITION stops MovePenToTheCaret from moving the pen while it returns to its
            // origin.
            m_newGameMenuViewState = NewGameMenuViewState.INTRANSITION;
            m_genderMascSelected = false;
            m_inputNameField.text = string.Empty;
            // Deactivate the field
            m_inputNameField.DeactivateInputField();
            // Disabling the field is what makes later prompt refreshes treat the view as outside
            // name entry.
            m_inputNameField.enabled = false;
            // Put back the photos to default state
            m_femthurPhotoImage.DOFade(1f, 0.5f).SetEase(Ease.InOutSine);
            m_arthurPhotoImage.DOFade(1f, 0.5f).SetEase(Ease.InOutSine);
            // Fade out the name box highlight
            m_nameBoxHighlightImage.DOFade(0f, 0.5f).SetEase(Ease.InOutSine);
            // Change key code text
            m_buttonsKeyCodeText[0].text = m_player.controllers.maps.GetFirstButtonMapWithAction(ControllerType.Keyboard, "Interact Button", true).keyCode.ToString();
            m_buttonsKeyCodeText[1].text = m_player.controllers.maps.GetFirstButtonMapWithAction(ControllerType.Keyboard, "Interact Button", true).keyCode.ToString();
            m_buttonsKeyCodeText[2].text = m_player.controllers.maps.GetFirstButtonMapWithAction(ControllerType.Keyboard, "Cancel Button", true).keyCode.ToString();
            m_buttonsKeyCodeText[3].text = m_player.controllers.maps.GetFirstButtonMapWithAction(ControllerType.Keyboard, "Cancel Button", true).keyCode.ToString();
            m_buttonsKeyCodeText[0].DOFade(1f, 0.1f);
            m_buttonsKeyCodeText[1].DOFade(1f, 0.1f);
            m_enterButtonImage.DOFade(0f, 0.1f);
            m_buttonsKeyCodeText[2].fontSize = 45;
            m_buttonsKeyCodeText[3].fontSize = 45;
            // Put pen to the first position
            m_penRectTrans.DOMove(m_initPenRectTrans, 0.3f).SetEase(Ease.InOutSine).OnComplete(()=> {
                // Same sibling order as after HideNewGameInterface, so the frames stack as they
                // did on first show.
                m_photoRectTrans[1].transform.SetSiblingIndex(0);
                m_photoHighlight.transform.SetSiblingIndex(1);
                // Slot positions match m_genderMascSelected being false, which was set above.
                m_photoRectTrans[0].DOMove(m_carnetPhotoPositions[0].position, m_movementAnimationSpeed).SetEase(Ease.InOutSine);
                m_photoRectTrans[1].DOMove(m_carnetPhotoPositions[1].position, m_movementAnimationSpeed).SetEase(Ease.InOutSine).OnComplete(() => {
                    // Fade in the photo highlight
                    m_photoHighlight.DOFade(1f, 0.3f).SetEase(Ease.InOutSine);
                    m_newGameMenuViewState = NewGameMenuViewState.SHOWN;
                    if (animComplete != null) {
                        animComplete();
                    }
                });
            });
        }

        // Pronoun stuff
        public void MovePronounToTheLeft(UIAnimComplete callback = null) {
            // Steps to the next pronoun, wrapping from NOGENDER back to WOMAN. It fades the old
            // text out and the new one in, and moves all three rects one slot. The callback fires
            // when the new text finishes fading in, 0.4 s after the call.
            animComplete = callback;
            // Fade out current element
            m_pronounTexts[(int)m_pronounChosen % 3].DOFade(0f, 0.4f).SetEase(Ease.InOutSine);
            // Increase enum index
            m_pronounChosen++;

            // GetNames counts the three enum values. Example: NOGENDER (2) plus one gives 3, which
            // wraps to WOMAN.
            if ((int)m_pronounChosen == System.Enum.GetNames(typeof(PlayerPronoun)).Length) {
                m_pronounChosen = 0;
            }
            // Check the current index and apply the correct indexes
            SetPronounsTexts((int)m_pronounChosen);

            // Check the current pronoun and apply the correct positions to each text 
            m_leftRightArrowsRectTrans[1].DOScale(1.3f, 0.15f).SetEase(Ease.InOutSine).SetLoops(2, LoopType.Yoyo);
            // Slot i gets rect (p + i) % 3, so rect p lands in the visible slot 0. Example: MAN
            // (1) sends rects 1, 2 and 0 to slots 0, 1 and 2.
            for (int i = 0; i < 3; i++) {
                m_rectTextsToMove[((int)m_pronounChosen + i) % 3].DOLocalMove(m_positionsToDisplace[i].localPosition, 0.4f).SetEase(Ease.InOutSine);
                if (i == 0) {
                    // Only the text moving into slot 0 fades in, and its completion is what
                    // signals the caller.
                    m_pronounTexts[((int)m_pronounChosen + i) % 3].DOFade(1f, 0.4f).SetEase(Ease.InOutSine).OnComplete(()=>
                    {
                        if (animComplete != null) {
                            animComplete();
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Mirror of MovePronounToTheLeft: steps to the previous pronoun and pulses the other
        /// arrow.
        /// </summary>
        public void MovePronounToTheRight(UIAnimComplete callback = null) {
            animComplete = callback;
            // Fade out current element
            m_pronounTexts[(int)m_pronounChosen % 3].DOFade(0f, 0.4f).SetEase(Ease.InOutSine);
            // Decrementing WOMAN gives -1 as an enum value, which the check below wraps around.
            m_pronounChosen--;

            if ((int)m_pronounChosen < 0) {
                // The enum with value 3 minus 1 is NOGENDER (2). Example: from WOMAN the selection
                // goes to NOGENDER.
                m_pronounChosen = (PlayerPronoun)System.Enum.GetNames(typeof(PlayerPronoun)).Length - 1;
            }

            SetPronounsTexts((int)m_pronounChosen);
            
            // Check the current pronoun and apply the correct positions to each text 
            m_leftRightArrowsRectTrans[0].DOScale(1.3f, 0.15f).SetEase(Ease.InOutSine).SetLoops(2, LoopType.Yoyo);
            for (int i = 0; i < 3; i++) {
                // Same slot layout as the left move, rebuilt from the new pronoun.
                m_rectTextsToMove[((int)m_pronounChosen + i) % 3].DOLocalMove(m_positionsToDisplace[i].localPosition, 0.4f).SetEase(Ease.InOutSine);
                if (i == 0) {
                    m_pronounTexts[((int)m_pronounChosen + i) % 3].DOFade(1f, 0.4f).SetEase(Ease.InOutSine).OnComplete(() => {
                        if (animComplete != null) {
                            animComplete();
                        }
                    });
                }
            }

        }

        // Confirm the pronoun that we had selected
        public void ConfirmPronoun(UIAnimComplete callback = null) {

            // Ends the pronoun step and highlights save option 1, which matches m_canSaveAnywhere
            // being false. It also starts preparing the intro clip now so it can play on signing.
            // The callback fires when the pen reaches save box 1, after 0.6 s.
            m_pronounBoxHighlightImage.DOFade(0f, 0.4f).SetEase(Ease.InOutSine);
            for (int i = 0; i < m_leftRightArrows.Length; i++) {
                m_leftRightArrows[i].DOFade(0f, 0.5f).SetEase(Ease.InOutSine);
            }

            // Choose video depending of our game pronoun selected
            switch (Singleton<Unwilling.Settings.SettingsManager>.Instance.GetCurrentLanguage())
            {
                case Language.Spanish:
                    // In Spanish the clip depends on the pronoun, and each enum value selects the
                    // same index in m_videoClipsES.
                    switch (m_pronounChosen)
                    {
                        case PlayerPronoun.WOMAN:
                            m_videoPlayer.clip = m_videoClipsES[0];
                            break;
                        case PlayerPronoun.MAN:
                            m_videoPlayer.clip = m_videoClipsES[1];
                            break;
                        case PlayerPronoun.NOGENDER:
                            m_videoPlayer.clip = m_videoClipsES[2];
                            break;
                        default:
                            break;
                    }
                    break;
                case Language.English:
                // English and every other language share one clip, whatever the pronoun.
                default:
                    m_videoPlayer.clip = m_videoClipsEN[0];
                    break;
            }
            // Preparation runs asynchronously and raises prepareCompleted when done, which reaches
            // LaunchVideo.
            m_videoPlayer.Prepare();

            m_save1HighlightBox.DOFade(1f, 0.4f).SetEase(Ease.InOutSine);
            m_penRectTrans.DOMove(m_penSaveBox1.position, 0.6f).SetEase(Ease.InOutSine).OnComplete(()=>
            {
                if (callback != null) {
                    callback();
                }
            });
        }

        // Back to name and save stuff
        public void BackToWriteName(UIAnimComplete callback = null) {
            // Goes from the pronoun step back to name entry. It clears the name, hides the pronoun
            // controls and resets the pronoun to WOMAN. The view becomes SHOWN again once the name
            // box highlight is up, about 0.5 s later, and the callback runs after a further 0.1 s.
            animComplete = callback;
            m_newGameMenuViewState = NewGameMenuViewState.INTRANSITION;
            m_inputNameField.text = string.Empty;
            m_pronounBoxHighlightImage.DOFade(0f, 0.4f).SetEase(Ease.InOutSine);
            for (int i = 0; i < m_leftRightArrows.Length; i++) {
                m_leftRightArrows[i].DOFade(0f, 0.5f).SetEase(Ease.InOutSine);
            }
            // Fades out the text for the pronoun that was showing before the selection is reset
            // below.
            m_pronounTexts[(int)m_pronounChosen % 3].DOFade(0f, 0.4f).SetEase(Ease.InOutSine);
            m_pronounChosen = PlayerPronoun.WOMAN;
            m_penRectTrans.DOMove(m_penNameBoxInitPosition.position, 0.6f).SetEase(Ease.InOutSine);
            m_nameBoxHighlightImage.DOFade(1f, 0.5f).SetEase(Ease.InOutSine).OnComplete(()=> {
                // SHOWN lets MovePenToTheCaret follow typing again.
                m_newGameMenuViewState = NewGameMenuViewState.SHOWN;
                m_inputNameField.enabled = true;
                // After a 0.1 s wait, the prompts switch to the name-entry layout and the field
                // takes focus before the callback runs.
                DOTween.Sequence().AppendInterval(0.1f).AppendCallback(()=> {
                    m_buttonsKeyCodeText[2].text = "Esc";
                    m_buttonsKeyCodeText[3].text = "Esc";
                    m_buttonsKeyCodeText[2].fontSize = 35;
                    m_buttonsKeyCodeText[3].fontSize = 35;
                    m_buttonsKeyCodeText[0].DOFade(0f, 0.1f);
                    m_buttonsKeyCodeText[1].DOFade(0f, 0.1f);
                    m_enterButtonImage.DOFade(1f, 0.1f);
                    m_inputNameField.ActivateInputField();
                    m_inputNameField.Select();
                    if (animComplete != null) {
                        animComplete();
                    }
                });
            });
        }

        // Switch the index of the selection
        public void SelectOtherSaveSystem(UIAnimComplete callback = null) {
            // Toggles between the two save options, moving the highlight and the pen.
            // m_canSaveAnywhere flips only when the pen arrives after 0.4 s, before the callback,
            // so the callback sees the new value.
            if (m_canSaveAnywhere) {
                m_save2HighlightBox.DOFade(0f, 0.4f).SetEase(Ease.InOutSine);
                m_save1HighlightBox.DOFade(1f, 0.4f).SetEase(Ease.InOutSine);
                // We need to move the cursor
                m_penRectTrans.DOMove(m_penSaveBox1.position, 0.4f).SetEase(Ease.InOutSine).OnComplete(()=> {
                    m_canSaveAnywhere = !m_canSaveAnywhere;
                    if (callback != null) {
                        callback();
                    }
                });
            }
            else {
                // Going from option 1 to option 2: swap the highlights and move the pen to box 2.
                m_save1HighlightBox.DOFade(0f, 0.4f).SetEase(Ease.InOutSine);
                m_save2HighlightBox.DOFade(1f, 0.4f).SetEase(Ease.InOutSine);

                // We need to move the cursor
                m_penRectTrans.DOMove(m_penSaveBox2.position, 0.4f).SetEase(Ease.InOutSine).OnComplete(() => {
                    // The flag flips before the callback here, which is the reverse of the photo
                    // swap methods.
                    m_canSaveAnywhere = !m_canSaveAnywhere;
                    if (callback != null) {
                        callback();
                    }
                });
            }
        }

        // Settle down the selection
        public void ConfirmSaveMethod(UIAnimComplete callback = null) {
            // Ticks the box of the current save mode, drops its highlight, and moves the pen to
            // the sign position. The callback runs about 0.8 s later.
            if (m_canSaveAnywhere) {
                m_save2HighlightBox.DOFade(0f, 0.4f).SetEase(Ease.InOutSine);
                m_saveBox2Mark.DOFade(1f, 0.4f).SetEase(Ease.InOutSine).OnComplete(()=> {
                    m_penRectTrans.DOMove(m_penSignPosition.position, 0.4f).SetEase(Ease.InOutSine).OnComplete(() => {
                        if (callback != null) {
                            callback();
                        }
                    });
                });
            }
            else {
                // Option 1 branch: tick box 1 instead of box 2.
                m_save1HighlightBox.DOFade(0f, 0.4f).SetEase(Ease.InOutSine);
                m_saveBox1Mark.DOFade(1f, 0.4f).SetEase(Ease.InOutSine).OnComplete(()=> {
                    m_penRectTrans.DOMove(m_penSignPosition.position, 0.4f).SetEase(Ease.InOutSine).OnComplete(() => {
                        if (callback != null) {
                            callback();
                        }
                    });
                });
            }
        }

        // Save system to pronoun transition
        public void BackToChoosePronoun(UIAnimComplete callback = null) {
            // Goes from the save step back to the pronoun step. The current mode's highlight and
            // tick fade, the pen returns to the pronoun spot, and the callback runs after about
            // 0.8 s. The pronoun chosen earlier stays selected.
            animComplete = callback;
            m_newGameMenuViewState = NewGameMenuViewState.INTRANSITION;
            // Check which mode was selected to fade out the right one
            if (m_canSaveAnywhere) {
                m_save2HighlightBox.DOFade(0f, 0.4f).SetEase(Ease.InOutSine).OnComplete(()=> {
                    m_penRectTrans.DOMove(m_penPronounInitPosition.position, 0.4f).SetEase(Ease.InOutSine).OnComplete(() => {
                        if (animComplete != null) {
                            animComplete();
                        }
                    });
                });
                m_saveBox2Mark.DOFade(0f, 0.4f).SetEase(Ease.InOutSine);
            }
            else {
                m_save1HighlightBox.DOFade(0f, 0.4f).SetEase(Ease.InOutSine).OnComplete(() => {
                    m_penRectTrans.DOMove(m_penPronounInitPosition.position, 0.4f).SetEase(Ease.InOutSine).OnComplete(() => {
                        if (animComplete != null) {
                            animComplete();
                        }
                    });
                });
                m_saveBox1Mark.DOFade(0f, 0.4f).SetEase(Ease.InOutSine);
            }
            // The pronoun controls return while the save section fades, in parallel with the pen
            // move.
            m_pronounBoxHighlightImage.DOFade(1f, 0.5f).SetEase(Ease.InOutSine);
            for (int i = 0; i < m_leftRightArrows.Length; i++) {
                m_leftRightArrows[i].DOFade(1f, 0.5f).SetEase(Ease.InOutSine);
            }
            // Reset synchronously so a later SelectOtherSaveSystem starts from option 1.
            m_canSaveAnywhere = false;
        }
        #endregion

        #region Sign Methods
        /// <summary>
        /// Signs the passport and starts the intro. The sign animations and sound run at once.
        /// After 2 s the stamp sound and seal follow, then 0.2 s after the seal the screen fades to
        /// black and the video starts. The callback is kept for the end of the video instead of
        /// being called here.
        /// </summary>
        public void SignAndStartGame(UIAnimComplete callback = null) {
            m_penAnimator.SetTrigger("Sign");
            m_signImageAnimator.SetTrigger("Sign");
            // Stored in a field because the end can come from the timer, from LaunchVideo, or from
            // StopAndSkipIntroVideo.
            videoFinishesPlaying = callback;
            FMODUnity.RuntimeManager.PlayOneShot(m_signSound, Vector3.zero);

            // The seal fade and the seal scale below both start after this 2 s wait.
            DOTween.Sequence().AppendInterval(2f).AppendCallback(() => {

                FMODUnity.RuntimeManager.PlayOneShot(m_stampSound, Vector3.zero);

                m_townSealImage.DOFade(1f, 0.4f).SetEase(Ease.InOutSine).OnComplete(()=> {
                    DOTween.Sequence().AppendInterval(0.2f).AppendCallback(() => {

                        // Everything after this point runs only once the screen is black, so the
                        // video canvas becomes visible unseen.
                        FadeTransition.FadeToBlackCallback(() => {
                            // Play cinematic video for the gender chosen
                            m_videoCanvasGroup.alpha = 1f;

                            // If preparation started in ConfirmPronoun has finished, play now.
                            // Otherwise the flag below tells LaunchVideo to start playback when
                            // preparation completes.
                            if (m_videoPlayer.isPrepared) {
                                m_videoPlayer.Play();

                                // One second of black after playback starts, then fade in to show
                                // the video.
                                DOTween.Sequence().AppendInterval(1f).AppendCallback(() => {
                                    FadeTransition.FadeFromBlackCallback(() => {
                                        // The end is timed by a fixed 59 s wait after the fade in,
                                        // not by the clip's length.
                                        DOTween.Sequence().AppendInterval(59f).AppendCallback(() => {
                                            // A skip has already faded out and called the
                                            // callback, so the timed ending is skipped.
                                            if (!m_isVideoSkiped) {
                                                // Fade to black at the end
                                                FadeTransition.FadeToBlackCallback(() => {
                                                    m_videoCanvasGroup.alpha = 0f;
                                                    if (videoFinishesPlaying != null) {
                                                        videoFinishesPlaying();
                                                    }
                                                });
                                            }
                                        });
                                    });
                                });
                            }
                            else {
                                m_checkPreaparingVideoReached = true;
                            }
                        });
                    });
                });
                // Runs alongside the seal fade, scaling to 1 over 0.4 s with an OutBack overshoot
                // of 1.
                m_townSealImage.GetComponent<RectTransform>().DOScale(1f, 0.4f).SetEase(Ease.OutBack, 1f);
            });
            
        }

        /// <summary>
        /// Goes from the sign step back to the save choice. It restores the default of option 1
        /// highlighted with no ticks and m_canSaveAnywhere false, and moves the pen to box 1. The
        /// callback runs after 0.6 s.
        /// </summary>
        public void BackToChooseSaveMode(UIAnimComplete callback = null) {
            animComplete = callback;
            m_newGameMenuViewState = NewGameMenuViewState.INTRANSITION;
            m_save1HighlightBox.DOFade(1f, 0.4f).SetEase(Ease.InOutSine);
            m_saveBox1Mark.DOFade(0f, 0.4f).SetEase(Ease.InOutSine);
            m_saveBox2Mark.DOFade(0f, 0.4f).SetEase(Ease.InOutSine);
            m_canSaveAnywhere = false;
            m_penRectTrans.DOMove(m_penSaveBox1.position, 0.6f).SetEase(Ease.InOutSine).OnComplete(()=> {
                if (animComplete != null) {
                    animComplete();
                }
            });
        }
        #endregion

        #region Video Methods

        /// <summary>
        /// Fades the skip prompt in over 0.8 s and calls back. After 1.5 s more it fades out over
        /// 0.8 s, so one call keeps the prompt up for about 3.1 s in all.
        /// </summary>
        public void ShowSkipVideo(UIAnimComplete callback = null) {
            animComplete = callback;
            m_skipIntroCanvasGroup.DOFade(1f, 0.8f).SetEase(Ease.InOutSine).OnComplete(()=> {
                if (animComplete != null) {
                    animComplete();
                }
                // Hide following a delay
                DOTween.Sequence().AppendInterval(1.5f).AppendCallback(()=> {
                    m_skipIntroCanvasGroup.DOFade(0f, 0.8f).SetEase(Ease.InOutSine);
                });
            });
        }

        /// <summary>
        /// Stop the video
        /// </summary>
        public void StopAndSkipIntroVideo()
        {
            // Sets the flag first so the pending 59 s timer will not run a second ending.
            m_isVideoSkiped = true;
            FadeTransition.FadeToBlackCallback(() => {
                // The video canvas is hidden while the screen is black, then the stored sign
                // callback runs.
                m_videoCanvasGroup.alpha = 0f;
                
                // Callback with animation complete
                if (videoFinishesPlaying != null) {
                    videoFinishesPlaying();
                }
            });
        }
        
        /// <summary>
        /// Handler for prepareCompleted. It starts playback only when signing has already reached
        /// the black screen and found the clip unprepared. When preparation ends earlier,
        /// SignAndStartGame plays the clip itself.
        /// </summary>
        private void LaunchVideo(VideoPlayer vp)
        {
            // Without m_checkPreaparingVideoReached the clip would start as soon as
            // ConfirmPronoun's preparation finished, before the player signs.
            if (!vp.isPlaying && m_checkPreaparingVideoReached)
            {
                m_videoPlayer.Play();

                // Same ending as the prepared branch of SignAndStartGame: 1 s of black, a fade in,
                // a fixed 59 s wait, then a fade out and the callback unless skipped.
                DOTween.Sequence().AppendInterval(1f).AppendCallback(() => {
                    FadeTransition.FadeFromBlackCallback(() => {
                        DOTween.Sequence().AppendInterval(59f).AppendCallback(() => {
                            if (!m_isVideoSkiped) {
                                // Fade to black at the end
                                FadeTransition.FadeToBlackCallback(() => {
                                    m_videoCanvasGroup.alpha = 0f;

                                    // Callback with animation complete
                                    if (videoFinishesPlaying != null) {
                                        videoFinishesPlaying();
                                    }
                                });
                            }
                        });
                    });
                });
            }
        }
        #endregion
        #endregion

        #region Private methods

        /// <summary>
        /// The field defaults to HIDDEN (0). Only SHOWN is tested, by MovePenToTheCaret, and the
        /// other states just block it.
        /// </summary>
        private enum NewGameMenuViewState
        {
            HIDDEN = 0,
            INTRANSITION = 1,
            SHOWN = 2
        }

        /// <summary>
        /// Values double as indexes into m_videoClipsES and the pronoun text lists, and their names
        /// form localization keys. The pronoun methods rely on there being exactly three values.
        /// </summary>
        public enum PlayerPronoun
        {
            WOMAN = 0,
            MAN = 1,
            NOGENDER = 2
        }
        
        /// <summary>
        /// Manage the state of the texts to fade them apropriately
        /// </summary>
        /// <param name="index"></param>
        private void SetPronounsTexts(int index) {
            // Sets the localization key of each of the three pronoun texts for the given
            // selection. In both branches used by the pronoun methods, text k gets the key for
            // pronoun k.
            int noOfGenders = System.Enum.GetNames(typeof(PlayerPronoun)).Length;
            // If the enum is 0 or 1
            if (index < 2) {
                // 0, 1 & 2
                for (int i = 0; i < 3; i++) {
                    // Example: text 1 gets "GAME_CHARACTER_PRONOUN_MAN".
                    m_pronounLocalizedTexts[i].Key = "GAME_CHARACTER_PRONOUN_" + ((PlayerPronoun)i).ToString();
                }
            }
            // If the enum is + 1 than 1
            else if (index >= 2 && index < noOfGenders - 2) {
                for (int i = index - 1; i < index + 2; i++) {
                    m_pronounLocalizedTexts[i % 3].Key = "GAME_CHARACTER_PRONOUN_" + ((PlayerPronoun)i).ToString();
                }
            }
            // If the enum is 2
            else {
                // Example: index 2 runs i = 2, 3, 4. Text 2 gets NOGENDER, text 0 gets WOMAN and
                // text 1 gets MAN, which is the same mapping as the first branch.
                for (int i = index; i < index + 3; i++) {
                    m_pronounLocalizedTexts[i % 3].Key = "GAME_CHARACTER_PRONOUN_" + ((PlayerPronoun)(i % noOfGenders)).ToString();
                }
            }
        }
        
        /// <summary>
        /// Change the appearance of the buttons depending on the player input and controller
        /// </summary>
        /// <param name="interfaceToChange"></param>
        private void ChangeButtonsAppearance(Unwilling.Input.InputRewiredManager.InterfaceState interfaceToChange) 
        {
            // Save the player
            m_player = ReInput.players.GetPlayer(0);
            // Stored so that later steps show or hide keyboard labels to match the current
            // controller.
            m_interfaceControllerState = interfaceToChange;

            switch (interfaceToChange) 
            {
                // Keyboard prompts depend on whether the name field is enabled. Outside name entry
                // they show the bound keys at size 45 with the enter image hidden. During name
                // entry the cancel labels read "Esc" at size 35, the enter image shows, and labels
                // 0 and 1 are left as they are.
                case Unwilling.Input.InputRewiredManager.InterfaceState.KEYBOARD:
                    // Change confirm button
                    m_buttonsToChangeImage[0].sprite = m_confirmButtonSprites[0];
                    // Change cancel button
                    m_buttonsToChangeImage[1].sprite = m_cancelButtonSprites[0];

                    // Change key code text
                    if (!m_inputNameField.enabled) {
                        // Reads the first keyboard key bound to each action from the Rewired map
                        // of player 0.
                        m_buttonsKeyCodeText[0].text = m_player.controllers.maps.GetFirstButtonMapWithAction(ControllerType.Keyboard, "Interact Button", true).keyCode.ToString();
                        m_buttonsKeyCodeText[1].text = m_player.controllers.maps.GetFirstButtonMapWithAction(ControllerType.Keyboard, "Interact Button", true).keyCode.ToString();
                        m_buttonsKeyCodeText[2].text = m_player.controllers.maps.GetFirstButtonMapWithAction(ControllerType.Keyboard, "Cancel Button", true).keyCode.ToString();
                        m_buttonsKeyCodeText[3].text = m_player.controllers.maps.GetFirstButtonMapWithAction(ControllerType.Keyboard, "Cancel Button", true).keyCode.ToString();
                        m_buttonsKeyCodeText[2].fontSize = 45;
                        m_buttonsKeyCodeText[3].fontSize = 45;
                        m_enterButtonImage.DOFade(0f, 0.1f);
                        for (int i = 0; i < m_buttonsKeyCodeText.Count; i++) {
                            m_buttonsKeyCodeText[i].DOFade(1f, 0.1f);
                        }
                    }
                    else {
                        m_buttonsKeyCodeText[2].text = "Esc";
                        m_buttonsKeyCodeText[3].text = "Esc";
                        m_buttonsKeyCodeText[2].fontSize = 35;
                        m_buttonsKeyCodeText[3].fontSize = 35;
                        m_enterButtonImage.DOFade(1f, 0.1f);
                        // Starts at 2 so the interact labels stay covered by the enter image
                        // during name entry.
                        for (int i = 2; i < m_buttonsKeyCodeText.Count; i++) {
                            m_buttonsKeyCodeText[i].DOFade(1f, 0.1f);
                        }
                    }

                    break;
                // Gamepad sprites show the button themselves, so every key label and the enter
                // image are hidden. The SONY and NINTENDO cases below do the same with sprite
                // indexes 2 and 3.
                case Unwilling.Input.InputRewiredManager.InterfaceState.XBOX:
                    // Change confirm button
                    m_buttonsToChangeImage[0].sprite = m_confirmButtonSprites[1];
                    // Change cancel button
                    m_buttonsToChangeImage[1].sprite = m_cancelButtonSprites[1];

                    // Fade out the black key code buttons
                    m_enterButtonImage.DOFade(0f, 0.1f);
                    for (int i = 0; i < m_buttonsKeyCodeText.Count; i++) {
                        m_buttonsKeyCodeText[i].DOFade(0f, 0.1f);
                    }
                    break;
                case Unwilling.Input.InputRewiredManager.InterfaceState.SONY:
                    // Change confirm button
                    m_buttonsToChangeImage[0].sprite = m_confirmButtonSprites[2];
                    // Change cancel button
                    m_buttonsToChangeImage[1].sprite = m_cancelButtonSprites[2];

                    // Fade out the black key code buttons
                    m_enterButtonImage.DOFade(0f, 0.1f);
                    for (int i = 0; i < m_buttonsKeyCodeText.Count; i++) {
                        m_buttonsKeyCodeText[i].DOFade(0f, 0.1f);
                    }
                    break;
                case Unwilling.Input.InputRewiredManager.InterfaceState.NINTENDO:
                    // Change confirm button
                    m_buttonsToChangeImage[0].sprite = m_confirmButtonSprites[3];
                    // Change cancel button
                    m_buttonsToChangeImage[1].sprite = m_cancelButtonSprites[3];
                    // Fade out the black key code buttons
                    m_enterButtonImage.DOFade(0f, 0.1f);

                    for (int i = 0; i < m_buttonsKeyCodeText.Count; i++) {
                        m_buttonsKeyCodeText[i].DOFade(0f, 0.1f);
                    }
                    break;
                // Any other interface state leaves the prompts as they were.
                default:
                    break;
            }
        }

        /// <summary>
        /// Init the initial states of the menu
        /// </summary>
        private void Init() {
            // Passport image states
            m_passportImage.color = new Color(m_passportImage.color.r, m_passportImage.color.g, m_passportImage.color.b, 0f);
            
            // Alphas are set to 0 here because each fade tweens from the current alpha, so the
            // show sequence needs a hidden starting point.
            m_confirmButtonsInterface.alpha = 0f;

            // Captured before any tween moves the pen, so it is the scene's placed position.
            m_initPenRectTrans = m_penRectTrans.position;

            // Initial data for writings
            for (int i = 0; i < m_passportTexts.Count; i++) {
                m_passportTexts[i].color = new Color(m_passportTexts[i].color.r, m_passportTexts[i].color.g, m_passportTexts[i].color.b, 0f);
            }

            m_saveOption1Text.color = new Color(m_saveOption1Text.color.r, m_saveOption1Text.color.g, m_saveOption1Text.color.b, 0f);
            m_saveOption2Text.color = new Color(m_saveOption2Text.color.r, m_saveOption2Text.color.g, m_saveOption2Text.color.b, 0f);
            m_nameText.color = new Color(m_nameText.color.r, m_nameText.color.g, m_nameText.color.b, 0f);
            m_pronounText.color = new Color(m_pronounText.color.r, m_pronounText.color.g, m_pronounText.color.b, 0f);
            m_saveModeText.color = new Color(m_saveModeText.color.r, m_saveModeText.color.g, m_saveModeText.color.b, 0f);
            m_nameText.color = new Color(m_nameText.color.r, m_nameText.color.g, m_nameText.color.b, 0f);
            m_placeholderInputNameText.color = new Color(m_placeholderInputNameText.color.r, m_placeholderInputNameText.color.g, m_placeholderInputNameText.color.b, 0f);
            for (int i = 0; i < m_pronounTexts.Count; i++) {
                m_pronounTexts[i].color = new Color(m_pronounTexts[i].color.r, m_pronounTexts[i].color.g, m_pronounTexts[i].color.b, 0f);
            }

            // Pronoun selection
            m_pronounBoxHighlightImage.color = new Color(m_pronounBoxHighlightImage.color.r, m_pronounBoxHighlightImage.color.g, m_pronounBoxHighlightImage.color.b, 0f);
            m_leftRightArrows[0].color = new Color(m_leftRightArrows[0].color.r, m_leftRightArrows[0].color.g, m_leftRightArrows[0].color.b, 0f);
            m_leftRightArrows[1].color = new Color(m_leftRightArrows[1].color.r, m_leftRightArrows[1].color.g, m_leftRightArrows[1].color.b, 0f);
            // Name selection
            m_nameBoxHighlightImage.color = new Color(m_nameBoxHighlightImage.color.r, m_nameBoxHighlightImage.color.g, m_nameBoxHighlightImage.color.b, 0f);
            
            // Save mode selection
            m_save1HighlightBox.color = new Color(m_save1HighlightBox.color.r, m_save1HighlightBox.color.g, m_save1HighlightBox.color.b, 0f);
            m_save2HighlightBox.color = new Color(m_save2HighlightBox.color.r, m_save2HighlightBox.color.g, m_save2HighlightBox.color.b, 0f);
            m_saveBox1Mark.color = new Color(m_saveBox1Mark.color.r, m_saveBox1Mark.color.g, m_saveBox1Mark.color.b, 0f);
            m_saveBox2Mark.color = new Color(m_saveBox2Mark.color.r, m_saveBox2Mark.color.g, m_saveBox2Mark.color.b, 0f);

            // Characters selection
            m_arthurPhotoImage.color = new Color(m_arthurPhotoImage.color.r, m_arthurPhotoImage.color.g, m_arthurPhotoImage.color.b, 0f);
            m_femthurPhotoImage.color = new Color(m_femthurPhotoImage.color.r, m_femthurPhotoImage.color.g, m_femthurPhotoImage.color.b, 0f);
            m_photoHighlight.color = new Color(m_photoHighlight.color.r, m_photoHighlight.color.g, m_photoHighlight.color.b, 0f);

            // Save mode stuff
            m_townSealImage.color = new Color(m_townSealImage.color.r, m_townSealImage.color.g, m_townSealImage.color.b, 0f);

            // Also gives the field input focus at startup.
            m_inputNameField.ActivateInputField();
            // Show the correct buttons depending on the controller
            ChangeButtonsAppearance(Singleton<Unwilling.Input.InputRewiredManager>.Instance.CurrentInterfaceState);

            // The video canvas and skip prompt start hidden until SignAndStartGame and
            // ShowSkipVideo show them.
            m_videoCanvasGroup.alpha = 0f;
            m_skipIntroCanvasGroup.alpha = 0f;
        }

        private void ValidateInputField(InputField inputField, string str) {
            // Writes the filtered string back into the field, so characters removed by
            // RemoveSpecialCharacters vanish as they are typed.
            inputField.text = Unwilling.Utils.StringExtensions.RemoveSpecialCharacters(str);
        }
        #endregion
    }
}
