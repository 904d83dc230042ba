/*
 * Outside interiors, renders through a helper camera in three passes. The first uses a replacement
 * shader into an off-screen texture that shaders see as _CustomDepthTexture. The second is a
 * normal pass to the screen, and the third draws objects tagged IsPlayer over it. Inside
 * interiors, it copies the main camera's image straight to the screen.
 */
using Unwilling.Character;
using Unwilling.Interior;
using Unwilling.Utils;
using UnityEngine;

namespace Unwilling.Camera
{
    public class PostCameraEffectShader : MonoBehaviour
    {
        [SerializeField]
        private Shader depthTextureShader;
        private RenderTexture _depthTexture;
        [SerializeField]
        private Shader playerShader;

        [SerializeField]
        private UnityEngine.Camera m_helperShaderCamera;
        private UnityEngine.Camera m_mainCamera;

        void Awake()
        {
            // Disabled so it renders only through the explicit calls in OnRenderImage.
            m_helperShaderCamera.enabled = false;
            m_mainCamera = GetComponent<UnityEngine.Camera>();
            // 80% of the screen resolution with a 24-bit depth buffer, so 1920x1080 gives
            // 1536x864; the size is fixed at Awake.
            _depthTexture = new RenderTexture(Mathf.RoundToInt(Screen.width * 0.8f), Mathf.RoundToInt(Screen.height * 0.8f), 24);
            Shader.SetGlobalTexture("_CustomDepthTexture", _depthTexture);
        }


        private void OnPreRender()
        {
        
        }

        void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            if (Singleton<PlayerController>.Instance.CurrentInterior == InteriorManager.InteriorToTransition.EXTERIOR)
            {
                // Matching the size makes the helper cover the same area as the main camera.
                m_helperShaderCamera.orthographicSize = m_mainCamera.orthographicSize;
                m_helperShaderCamera.targetTexture = _depthTexture;
                m_helperShaderCamera.backgroundColor = Color.white;
                m_helperShaderCamera.RenderWithShader(depthTextureShader, "RenderType");

                m_helperShaderCamera.backgroundColor = Color.black;
                m_helperShaderCamera.targetTexture = null;
                m_helperShaderCamera.Render();

                // Clearing only depth keeps the colour from the previous pass, so the matched
                // player objects draw on top of it; Skybox is then restored for the next frame.
                m_helperShaderCamera.clearFlags = CameraClearFlags.Depth;
                m_helperShaderCamera.RenderWithShader(playerShader, "IsPlayer");
                m_helperShaderCamera.clearFlags = CameraClearFlags.Skybox;
            }
            else
            {
                m_mainCamera.targetTexture = null;
                Graphics.Blit(source, (RenderTexture)null);
            }

        }

        public UnityEngine.Camera GetMainCamera()
        {
            return m_helperShaderCamera;
        }
    }
}
