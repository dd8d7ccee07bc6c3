/*
 * Turns on every listed renderer on Start, skipping null entries and a null array.
 */
using UnityEngine;

[System.Serializable]
public class ShowRenders {
	
	public Renderer[] render;
	
	
	public ShowRenders () {
	}
	
	
	public void Start () {
		
		if (render != null) {
			for (int i = 0; i < render.Length; i ++) {
				if (render[i] != null) {
					render[i].enabled = true;
				}
			}
		}
	}
}
