/*
 * On each GUI pass, tints the renderers with color. Then, if any screens are set and color is not
 * fully transparent, draws each screen texture full-screen in array order, tinted the same way.
 */
using UnityEngine;

public class ScreenCover : MonoBehaviour
{
	public Renderer [] renderers;
	
	public Texture [] screens;
	public ScaleMode screensScaleMode = 0;
	public int screensGuiDepth = 1;
	
	public Color color;
	
	void OnGUI ()
	{
		// Renderers are tinted even when alpha is zero, before the transparency check returns.
		Renderers.SetRenderersColor (renderers, color);
		
		if (screens.Length > 0)
		{
			if (color.a <= 0)
				return;
			int defaultGuiDepth = GUI.depth;
			foreach (Texture screen in screens)
			{
				GUI.depth = screensGuiDepth;
				GUI.color = color;
				GUI.DrawTexture (new Rect (0, 0, Screen.width, Screen.height), screen, screensScaleMode);
				// The depth is put back after each texture is drawn.
				GUI.depth = defaultGuiDepth;
			}
		}
	}
}
