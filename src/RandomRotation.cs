/*
 * Spins its object about the vertical axis every frame, at a speed and direction picked randomly
 * once in Start.
 */
using UnityEngine;

public class RandomRotation : MonoBehaviour
{
    float rotSpeed;

    void Start()
    {
        int dir = Random.Range(0, 2);
          
        if (dir == 0)
        {
            rotSpeed = Random.Range(0.5f, 1.5f);
        }
        else
        {
            rotSpeed = Random.Range(-0.5f, -1.5f);
        }

    }

    void Update()
    {
        transform.Rotate(0, rotSpeed, 0);
    }
}
