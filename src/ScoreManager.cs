/*
 * Keeps one score holder alive across scene loads; a later copy destroys itself in Awake, so
 * _ScoreInstance stays the first.
 */
using UnityEngine;
public class ScoreManager : MonoBehaviour
{

    public static ScoreManager _ScoreInstance;

    [HideInInspector]
    public int Score;

    void Awake()
    {
        if (_ScoreInstance)
        {
            DestroyImmediate(gameObject);
        }
        else
        {
            DontDestroyOnLoad(gameObject);
            _ScoreInstance = this;
        }
    }

    void Update()
    {

    }
}
