/*
 * Deals with debug renderers on Start: in a release build each listed renderer and its mesh filter
 * are destroyed, otherwise each is only disabled, so none of them draws.
 */
using UnityEngine;

[System.Serializable]
public class DebugRender {

	public Renderer[] render;

	public DebugRender () {

	}

	public void Start () {

		if (Settings.IsRelease()) {
			for (int i = 0; i < render.Length; i ++) {
				
				if (render[i] == null) {
					continue;
				}
				
				MeshFilter meshFilter = render[i].GetComponent<MeshFilter>();
				
				if (meshFilter != null) {
					GameObject.DestroyImmediate(meshFilter);
				}
				
				GameObject.DestroyImmediate(render[i]);
			}
		}
		else {
			for (int i = 0; i < render.Length; i ++) {
				
				if (render[i] != null) {
					render[i].enabled = false;
				}
			}
		}
	}
}
