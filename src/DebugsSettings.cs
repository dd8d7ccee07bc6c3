/*
 * Holds inspector-set debug switches and a mouse-lock input; nothing here reads or acts on them.
 */
using UnityEngine;

public class DebugsSettings : MonoBehaviour
{
	public Inputs mouseLock;
	public bool recordConfigInEditor;
	public bool recordSavesInEditor;
	public bool cheatsOn;
	public bool musicOff;
	public bool itemsPagesContentSoundOff;
}
