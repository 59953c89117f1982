/*
 * Holds the game's sound sources on one object that survives scene loads. The first instance
 * registers itself as _AudioInstance, and any later copy destroys itself.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public static AudioManager _AudioInstance;
      public AudioSource BG ,PlatformIn ,PlatformOut ,LevComp ,BalBounce;
    void Start()
    {
        if (_AudioInstance)
        {
           DestroyImmediate(gameObject);
        }
        else
        {
            DontDestroyOnLoad(gameObject);
            _AudioInstance = this;
        }
    }

// Update is called once per frame
void Update()
    {
        
    }


}
