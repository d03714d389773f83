using UnityEngine;

/// <summary>
/// Carries one AudioClip reference on its GameObject; Start and Update do nothing.
/// </summary>
public class AudioClipScript : MonoBehaviour
{
    public AudioClip audioClip;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
