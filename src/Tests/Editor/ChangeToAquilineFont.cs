/*
 * Context-menu tool that finds every loaded UI Text, including inactive objects and assets. Any
 * Text using the font named AquilineTwo is switched to fontToChange with Normal style, and its
 * name is logged.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChangeToAquilineFont : MonoBehaviour
{

    [SerializeField]
    private Font fontToChange;

    void Start()
    {

    }

    void Update()
    {

    }

    [ContextMenu("ChangeAllFonts")]
    void ChangeToAquilineFonts()
    {
        Text[] texts = Resources.FindObjectsOfTypeAll<Text>();

        foreach (Text text in texts)
        {
            if (text.font.name == "AquilineTwo")
            {
                Debug.Log("TEXTO: " + text.name);
                text.font = fontToChange;
                text.fontStyle = FontStyle.Normal;
            }
        }
    }

}
