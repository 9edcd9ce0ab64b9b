using UnityEngine;

/// <summary>
/// Sits beside the scene's AudioSource and holds the clips that the menu plays on it.
/// </summary>
public class SoundMng : MonoBehaviour
{
    public AudioClip BtnSound;
}
