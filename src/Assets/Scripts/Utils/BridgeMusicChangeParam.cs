using Unwilling.Audio;
using Unwilling.Character;
using Unwilling.Utils;
using UnityEngine;

/// <summary>
/// A second trigger that, while the bridge music flag is still set, has the linked BridgeMusic set
/// its Bridge parameter when the Player enters.
/// </summary>
public class BridgeMusicChangeParam : MonoBehaviour
{
    [SerializeField]
    private BridgeMusic m_bridgeMusic;

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.tag == "Player" && TempDataHolder.InstantiateBridgeMusic)
        {
            m_bridgeMusic.SetParam();
        }
    }
}
