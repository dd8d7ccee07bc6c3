/*
 * Holds the format and depth, default 32, used for on-screen render textures.
 */
using UnityEngine;

public class QualitySettings : MonoBehaviour
{
	public RenderTextureFormat onScreenRenderTexturesFormat;
	public int onScreenRenderTexturesDepth = 32;
}
