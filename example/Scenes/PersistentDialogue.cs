/*
 * Builds the dialogue screen under the scene's canvas: the panel, the main text with four choices
 * and an arrow, two speakers, two notebook notifications and an exit label. It then creates the
 * DialogueManager, gives it the view, and hands the manager to scene.UIManager. Three helpers do
 * the repeated work. Clips makes animator controllers whose clips call a method when they end.
 * TextWithShadow pairs an over text and a shadow text that share the scene's TextMask and carry
 * LocalizedText. Speaker<T> builds a portrait speaker whose name is one of those text pairs. The
 * view and the manager both get the same scene.DialogueViewData.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Unwilling.ScriptableObjects;
using Unwilling.UI.Dialogue;
using Unwilling.UI.TextEffects;

namespace Unwilling.Example
{
    public static partial class Scenes
    {
        /// <summary>The dialogue interface (speakers, panel, texts, choices, notifications) and its manager.</summary>
        private static void BuildDialogue(Persistent scene)
        {
            Transform root = Build.Rect("Dialogue", scene.Canvas).transform;
            DialogueView view = root.gameObject.AddComponent<DialogueView>();
            Build.Set(view, "m_bgImage", Build.Image("Dialogue_Background", root, "dialogue_background", 0f));

            DialoguePanel panel = Build.Add<DialoguePanel>("Dialogue_Panel", root);
            // ImageData is a nested type of DialoguePanel, found by reflection with both public
            // and non-public flags. MakeGenericType turns it into List<ImageData>, and Activator
            // creates an empty instance. If no nested type has that name, GetNestedType returns
            // null and MakeGenericType throws.
            Type imageData = typeof(DialoguePanel).GetNestedType("ImageData", BindingFlags.NonPublic | BindingFlags.Public);
            Build.Set(panel, "m_imageData", Activator.CreateInstance(typeof(List<>).MakeGenericType(imageData)));
            Build.Set(view, "m_dialoguePanel", panel);

            Transform textRoot = Build.Rect("Dialogue_Text", root).transform;
            DialogueText text = textRoot.gameObject.AddComponent<DialogueText>();
            Build.Set(text, "m_mainText", TextWithShadow("Main_Text", textRoot, scene.TextMask));
            // The list is set empty before the loop, so the four choices, Choice_0 to Choice_3,
            // are its only entries.
            Build.Set(text, "m_choicesText", new List<TextWithShadow>());
            for (int i = 0; i < 4; i++)
            {
                Build.AddTo(text, "m_choicesText", TextWithShadow("Choice_" + i, textRoot, scene.TextMask));
            }
            Build.Set(text, "m_arrow", Build.Image("Choice_Arrow", textRoot, "arrow", 0f));
            // The arrow gets two separate anchor rects, one upper and one lower.
            Build.Set(text, "m_arrowUpperPos", Build.Rect("Arrow_Upper", textRoot));
            Build.Set(text, "m_arrowLowerPos", Build.Rect("Arrow_Lower", textRoot));
            Build.Set(text, "m_changeChoiceSound", "event:/UI/Dialogue/Choice");
            Build.Set(view, "m_dialogueText", text);

            Build.Set(view, "m_speakerL", Speaker<SpeakerL>("Speaker_Left", root, scene.TextMask));
            Build.Set(view, "m_speakerR", Speaker<SpeakerR>("Speaker_Right", root, scene.TextMask));

            // One pass per field: the field name picks the object's name, and both notifications
            // get the same clips, text key and stay time.
            foreach (string field in new[] { "m_notebookNotification", "m_notebookSideNotification" })
            {
                DialogueNotification notification = Build.Add<DialogueNotification>(field == "m_notebookNotification" ? "Notebook_Notification" : "Notebook_Side_Notification", root);
                // Open_Notification calls AnimOpenEnded after 0.5 s, and Close_Notification calls
                // AnimClosedEnded after 0.5 s.
                notification.gameObject.AddComponent<Animator>().runtimeAnimatorController = Clips(
                    ("Open_Notification", 0.5f, "AnimOpenEnded"), ("Close_Notification", 0.5f, "AnimClosedEnded"));
                // Both texts start empty with the key DIALOGUE_NOTEBOOK_UPDATED. Their
                // LocalizedText is read back below with GetComponent, which gives null if
                // Build.Text added none.
                Text over = Build.Text("Text", notification.transform, "", "DIALOGUE_NOTEBOOK_UPDATED");
                Text shadow = Build.Text("Shadow", notification.transform, "", "DIALOGUE_NOTEBOOK_UPDATED");
                Build.Set(notification, "m_notificationText", over);
                Build.Set(notification, "m_notificationTextKey", over.GetComponent<Polyglot.LocalizedText>());
                Build.Set(notification, "m_shadownotificationText", shadow);
                Build.Set(notification, "m_shadowNotificationTextKey", shadow.GetComponent<Polyglot.LocalizedText>());
                Build.Set(notification, "m_stayTime", 1.5f);
                // Deactivated after it is fully wired, so the notification starts hidden. The exit
                // label does the same.
                notification.gameObject.SetActive(false);
                Build.Set(view, field, notification);
            }

            DialogueExitLabel exit = Build.Add<DialogueExitLabel>("Exit_Label", root);
            // The exit label's clips are shorter, 0.3 s, and call the same end methods as the
            // notifications.
            exit.gameObject.AddComponent<Animator>().runtimeAnimatorController = Clips(
                ("Open_Button", 0.3f, "AnimOpenEnded"), ("Close_Button", 0.3f, "AnimClosedEnded"));
            Build.Set(exit, "m_buttonImage", Build.Image("Exit_Button", exit.transform, "button_keyboard_b"));
            Build.Set(exit, "m_buttonKeyboardKeyText", Build.Text("Exit_Key", exit.transform));
            for (int i = 0; i < 4; i++)
            {
                // Four sprites, button_b_0 to button_b_3, appended in index order.
                Build.AddTo(exit, "m_buttonControllerSprites", Build.Sprite("button_b_" + i));
            }
            exit.gameObject.SetActive(false);
            Build.Set(view, "m_closeDialogueImage", exit);
            // This is the same DialogueViewData object that the manager receives below.
            Build.Set(view, "m_dialogueViewData", scene.DialogueViewData);
            Build.Set(view, "m_openDialogueInterfaceSound", "event:/UI/Dialogue/Open");
            Build.Set(view, "m_closeDialogueInterfaceSound", "event:/UI/Dialogue/Close");

            DialogueManager manager = Build.Add<DialogueManager>("DialogueManager");
            Build.Set(manager, "m_dialogueView", view);
            Build.Set(manager, "m_dialogueViewData", scene.DialogueViewData);
            Build.Set(scene.UIManager, "m_dialogueManager", manager);
        }

        /// <summary>An animator controller whose clips (named by the trigger that plays them) call a method at their end.</summary>
        public static RuntimeAnimatorController Clips(params (string name, float length, string endEvent)[] clips)
        {
            // Each tuple becomes one clip with that name and length; for example, ("Open_Button",
            // 0.3f, "AnimOpenEnded") gives a 0.3 s clip that calls AnimOpenEnded at 0.3 s.
            List<AnimationClip> list = new List<AnimationClip>();
            foreach ((string name, float length, string endEvent) in clips)
            {
                AnimationClip clip = new AnimationClip { name = name, length = length };
                // A null endEvent gives a clip with no event.
                if (endEvent != null)
                {
                    // The event time equals the length, so the method is called when the clip
                    // reaches its end.
                    clip.AddEvent(new AnimationEvent { time = length, functionName = endEvent });
                }
                list.Add(clip);
            }
            return new RuntimeAnimatorController { animationClips = list.ToArray() };
        }

        private static TextWithShadow TextWithShadow(string name, Transform parent, TextMaskDataSO mask)
        {
            Transform root = Build.Rect(name, parent).transform;
            TextWithShadow text = root.gameObject.AddComponent<TextWithShadow>();
            Text over = Build.Text("Over", root);
            Text shadow = Build.Text("Shadow", root);
            // Each text gets its own TextMask, but both point to the same mask asset, so the over
            // and shadow texts use the same mask data.
            Build.Set(over.gameObject.AddComponent<TextMask>(), "m_textMaskRef", mask);
            Build.Set(shadow.gameObject.AddComponent<TextMask>(), "m_textMaskRef", mask);
            Build.Set(text, "m_overText", over);
            Build.Set(text, "m_shadowText", shadow);
            // Its texts are keys of the table (a name) or, when the table has no such key, the text itself (a line)
            Build.Set(text, "m_localizedOverText", over.gameObject.AddComponent<Polyglot.LocalizedText>());
            Build.Set(text, "m_localizedShadowText", shadow.gameObject.AddComponent<Polyglot.LocalizedText>());
            return text;
        }

        /// <summary>
        /// T must derive from Speaker, which lets SpeakerL and SpeakerR share this builder.
        /// </summary>
        private static T Speaker<T>(string name, Transform parent, TextMaskDataSO mask) where T : Speaker
        {
            Transform root = Build.Rect(name, parent).transform;
            T speaker = root.gameObject.AddComponent<T>();
            // The two portrait images are given no sprite here; only the name panel gets one.
            Build.Set(speaker, "m_portraitImg", Build.Image("Portrait", root, null, 0f));
            Build.Set(speaker, "m_portraitEyesClosedImg", Build.Image("Portrait_Eyes_Closed", root, null, 0f));
            Build.Set(speaker, "m_panelImg", Build.Image("Name_Panel", root, "name_panel", 0f));
            // The name uses TextWithShadow, so it gets the same mask and localization as the
            // dialogue lines.
            Build.Set(speaker, "m_textWithShadow", TextWithShadow("Name", root, mask));
            return speaker;
        }
    }
}
