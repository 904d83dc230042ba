/*
 * Appends two spaces and the application version to the existing text of this object's Text
 * component at start.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Unwilling.Menu
{
    public class GetBuildVersion : MonoBehaviour
    {
        Text m_versionText;
        void Start()
        {            
            m_versionText = this.GetComponent<Text>();
            m_versionText.text = m_versionText.text + "  " + Application.version.ToString();
        }
    }
}
