using UnityEngine;

/// <summary>
/// Only the type of AudioManager.audioListenerFollower, which nothing reads.
/// </summary>
public class AudioListenerFollower : MonoBehaviour
{
}
