/*
 * Builds three parts of the persistent scene. The first is the player object, with its sprite, sit
 * and stand animations, physics body, feet collider, and movement, animation and step sound
 * components. The second is the HUD's button images, with sprites for four controller kinds. The
 * third is the new-day transition, with its sounds, dream days and tiredness times. Values reach
 * each component by field name, and BuildPlayer stores the PlayerController in scene.Player.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Unwilling.Character;
using Unwilling.Hud;
using Unwilling.Isometric;
using Unwilling.Transitions;

namespace Unwilling.Example
{
    public static partial class Scenes
    {
        /// <summary>Arthur: his body, feet collider and rigid body, movement, animation and steps.</summary>
        private static void BuildPlayer(Persistent scene)
        {
            // Activation is left to the end of this method, after every component is added and
            // given its values.
            GameObject player = Build.Object("Player", null, false);
            player.tag = "Player";
            // The PlayerCollision layer must exist in the project's layer settings. Otherwise
            // NameToLayer returns -1, which is not a valid layer.
            player.layer = LayerMask.NameToLayer("PlayerCollision");
            player.AddComponent<SpriteRenderer>().sprite = Build.Sprite("arthur");
            player.GetComponent<SpriteRenderer>().sortingLayerName = "Mid-Ground";
            // The clips of sitting down and standing up tell the animation controller that they have ended
            RuntimeAnimatorController arthur = Clips(
                ("Sit_Down_Back_Lat", 0.5f, "SitAnimationCompleteCallback"), ("Sit_Down_Front_Lat", 0.5f, "SitAnimationCompleteCallback"),
                ("Stand_Up_Back_Lat", 0.5f, "StandAnimationCompleteCallback"), ("Stand_Up_Front_Lat", 0.5f, "StandAnimationCompleteCallback"));
            foreach (AnimationClip clip in arthur.animationClips)
            {
                // Sit_Down_Back is tested before Sit_Down because it also starts with Sit_Down. So
                // Sit_Down_Back_Lat gets arthur_seated_back, Sit_Down_Front_Lat gets
                // arthur_seated_front, and both Stand_Up clips get arthur.
                clip.sprite = Build.Sprite(clip.name.StartsWith("Sit_Down_Back") ? "arthur_seated_back" : clip.name.StartsWith("Sit_Down") ? "arthur_seated_front" : "arthur");
            }
            player.AddComponent<Animator>().runtimeAnimatorController = arthur;
            Rigidbody2D body = player.AddComponent<Rigidbody2D>();
            // With zero gravity the body does not fall in the 2D physics world.
            body.gravityScale = 0f;
            PolygonCollider2D feet = player.AddComponent<PolygonCollider2D>();
            feet.points = IsometricFeet();
            // The feet shape sits 0.8 units below the pivot. The IsometricCollider reads the same
            // offset back from the collider, so the two stay equal if this value changes.
            feet.offset = new Vector2(0f, -0.8f);
            Build.Set(player.AddComponent<IsometricCollider>(), "m_offset", feet.offset);
            CharacterMovement movement = player.AddComponent<CharacterMovement>();
            Build.Set(movement, "m_globalSpeed", 4f);
            Build.Set(player.AddComponent<CharacterAnimationController>(), "m_femthurAnimator", new AnimatorOverrideController { runtimeAnimatorController = arthur });
            CharacterAudioController steps = player.AddComponent<CharacterAudioController>();
            Build.Set(steps, "m_steppingSoundNameExt", "event:/SFX/Steps/Exterior");
            Build.Set(steps, "m_steppingSoundNameInt", "event:/SFX/Steps/Interior");
            scene.Player = player.AddComponent<PlayerController>();
            player.SetActive(true);
        }

        /// <summary>The buttons of the HUD, with the sprites of each controller kind.</summary>
        private static void BuildHud(Persistent scene)
        {
            CanvasGroup hudGroup = Build.Group("HUD", scene.Canvas, 0f);
            HudButtons hud = hudGroup.gameObject.AddComponent<HudButtons>();
            // Object names and fields follow each button's name. For example, "A" makes Button_A
            // with sprite button_keyboard_a and sets m_A_Button. SELECT gets no selected overlay.
            foreach (string button in new[] { "X", "A", "B", "Y", "SELECT" })
            {
                Image image = Build.Image("Button_" + button, hudGroup.transform, "button_keyboard_" + button.ToLowerInvariant());
                Build.Set(hud, "m_" + button + "_Button", image);
                if (button != "SELECT")
                {
                    Build.Set(hud, "m_" + button + "_ButtonSelectedOverlay", Build.Image("Button_" + button + "_Selected", image.transform, "button_selected", 0f));
                }
            }
            // For each kind, six sprites go into one list and their _pushed twins into another, in
            // the same order. For example, "xbox" fills m_xboxButtons and m_xboxPushedButtons, and
            // index i of both lists is the same button.
            foreach (string kind in new[] { "keyboard", "xbox", "sony", "switch" })
            {
                List<Sprite> sprites = new List<Sprite>();
                List<Sprite> pushed = new List<Sprite>();
                // As HudButtons reads them: X, A, B (the map), Y (the coat), Y in a document (read), B in a document (close)
                foreach (string button in new[] { "x", "a", "b", "y", "y_document", "b_close" })
                {
                    sprites.Add(Build.Sprite("button_" + kind + "_" + button));
                    pushed.Add(Build.Sprite("button_" + kind + "_" + button + "_pushed"));
                }
                Build.Set(hud, "m_" + kind + "Buttons", sprites);
                Build.Set(hud, "m_" + kind + "PushedButtons", pushed);
            }
            // Only the four face buttons get a key text, added to m_keyboardButtonsText in X, A,
            // B, Y order; SELECT has none.
            foreach (string button in new[] { "X", "A", "B", "Y" })
            {
                Build.AddTo(hud, "m_keyboardButtonsText", Build.Text("Key_" + button, hudGroup.transform));
            }
        }

        /// <summary>The new day's banner, and the hours at which Arthur is tired.</summary>
        private static void BuildNewDay(Persistent scene)
        {
            NewDayTransition newDay = Build.Add<NewDayTransition>("NewDayTransition", scene.Canvas);
            Build.Set(newDay, "m_newDayText", Build.Text("New_Day_Text", newDay.transform));
            Build.Set(newDay, "m_goodNightSleepSound", "event:/SFX/Sleep/Home");
            Build.Set(newDay, "m_streetsNightSleepSound", "event:/SFX/Sleep/Street");
            Build.Set(newDay, "m_wakeUpHome", "event:/SFX/WakeUp/Home");
            Build.Set(newDay, "m_wakeUpHospital", "event:/SFX/WakeUp/Hospital");
            Build.Set(newDay, "m_daysHenryDreamStart", new List<int> { 4, 8, 12, 18 });
            Build.Set(newDay, "m_daysCityDreamsStart", new List<int> { 21 });
            // FromJsonOverwrite changes only the fields named in the JSON, so the values set above
            // stay. The list gets three times: 22:00, 23:00 and 23:45. A key that does not match a
            // field name of the element type is ignored, and that field keeps its default.
            JsonUtility.FromJsonOverwrite("{\"m_listOfTimesWhenHenryGetsTired\":[{\"hours\":22,\"minutes\":0},{\"hours\":23,\"minutes\":0},{\"hours\":23,\"minutes\":45}]}", newDay);
        }
    }
}
