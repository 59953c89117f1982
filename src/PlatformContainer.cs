/*
 * Builds a vertical stack of platforms under this object from the saved level. On each mouse click
 * it stops their spinning and lifts the stack in 0.75-unit steps while canMove stays true; after
 * that, spinning resumes and the ball jumps. Awake seeds Level on first launch before GeneratePlat
 * reads it. The 0.75 spacing between platforms equals the lift step, so each tween raises the
 * stack by exactly one platform.
 */
using UnityEngine;
using DG.Tweening;

public class PlatformContainer : MonoBehaviour
{
    /// <summary>
    /// PlatformUp only reads this flag, and each lift step chains another while it is true.
    /// </summary>
    public bool canMove;
    GameManager gm;
    public GameObject Platform;
    public GameObject LastPlatform;

    void Awake()
    {
        gm = FindObjectOfType<GameManager>();
        // A missing GamePlayed key reads as 0, so Level is set to 1 once, before GeneratePlat
        // reads it.
        if (PlayerPrefs.GetInt("GamePlayed") == 0)
        {
            PlayerPrefs.SetInt("Level", 1);
            PlayerPrefs.SetInt("GamePlayed", 1);
        }
        GeneratePlat();
    }

    void GeneratePlat()
    {
        // Stacking starts 0.75 below the first existing child, and each new platform sits 0.75
        // below the previous one.
        float PlatPos = transform.GetChild(0).position.y;
        // The count grows by two per level; for example, level 3 gives 3*2+2 = 8 platforms.
        gm.noOfPlat = PlayerPrefs.GetInt("Level") * 2 + 2;
        for (int i = 0; i < gm.noOfPlat; i++)
        {
            GameObject newPlat = Instantiate(Platform, new Vector3(0, PlatPos - 0.75f, 0), Quaternion.identity);
            newPlat.transform.parent = transform;
            // Integer Random.Range excludes its max, so the yaw is a whole degree from 0 to 359.
            newPlat.transform.eulerAngles = new Vector3(0, Random.Range(0, 360), 0);
            newPlat.name = i.ToString();
            // Each level band enables one child of the new platform, drawn from an index window
            // that slides up with the level. Integer ranges exclude the upper bound, so levels 1–2
            // always pick child 1 and levels 3–4 pick child 1 or 2.
            if (PlayerPrefs.GetInt("Level") > 0 && PlayerPrefs.GetInt("Level") < 3)
            {
                int rand = Random.Range(1, 2);
                newPlat.transform.GetChild(rand).gameObject.SetActive(true);
            }
            else if (PlayerPrefs.GetInt("Level") > 2 && PlayerPrefs.GetInt("Level") < 5)
            {
                int rand = Random.Range(1, 3);
                newPlat.transform.GetChild(rand).gameObject.SetActive(true);
            }
            else if (PlayerPrefs.GetInt("Level") > 4 && PlayerPrefs.GetInt("Level") < 7)
            {
                int rand = Random.Range(1, 4);
                newPlat.transform.GetChild(rand).gameObject.SetActive(true);
            }
            else if (PlayerPrefs.GetInt("Level") > 6 && PlayerPrefs.GetInt("Level") < 9)
            {
                int rand = Random.Range(2, 5);
                newPlat.transform.GetChild(rand).gameObject.SetActive(true);
            }
            else if (PlayerPrefs.GetInt("Level") > 8 && PlayerPrefs.GetInt("Level") < 11)
            {
                int rand = Random.Range(3, 6);
                newPlat.transform.GetChild(rand).gameObject.SetActive(true);
            }
            else if (PlayerPrefs.GetInt("Level") > 10 && PlayerPrefs.GetInt("Level") < 13)
            {
                int rand = Random.Range(4, 7);
                newPlat.transform.GetChild(rand).gameObject.SetActive(true);
            }
            else if (PlayerPrefs.GetInt("Level") > 12 && PlayerPrefs.GetInt("Level") < 15)
            {
                int rand = Random.Range(5, 8);
                newPlat.transform.GetChild(rand).gameObject.SetActive(true);
            }
            else if (PlayerPrefs.GetInt("Level") > 14 && PlayerPrefs.GetInt("Level") < 17)
            {
                int rand = Random.Range(6, 9);
                newPlat.transform.GetChild(rand).gameObject.SetActive(true);
            }
            else if (PlayerPrefs.GetInt("Level") > 16)
            {
                int rand = Random.Range(7, 9);
                newPlat.transform.GetChild(rand).gameObject.SetActive(true);
            }
            PlatPos -= 0.75f;
        }
        // The closing platform goes one more 0.75 step below the last generated one.
        GameObject last = Instantiate(LastPlatform, new Vector3(0, PlatPos - 0.75f, 0), Quaternion.identity);
        last.transform.parent = transform;
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // GetComponent's result is used directly, so every child must carry a RandomRotation.
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).GetComponent<RandomRotation>().enabled = false;
            }
            PlatformUp();
        }
    }

    void PlatformUp()
    {
        // The ball is looked up on each call, so lifting still runs when no ball exists.
        if (FindObjectOfType<BallScript>())
        {
            FindObjectOfType<BallScript>().CheckCOl();
        }
        if (canMove == true)
        {
            // Raises the stack one platform spacing in 0.05 s with linear easing. OnComplete
            // re-enters PlatformUp, so the ball is checked again after every step.
            transform.DOMove(new Vector3(transform.position.x, transform.position.y + 0.75f, transform.position.z), 0.05f).OnComplete(PlatformUp).SetEase(Ease.Linear);
        }
        else
        {
            // Once lifting stops, spinning is restored on all children and the ball is told to
            // jump.
            RotOn();
            if (FindObjectOfType<BallScript>())
            {
                FindObjectOfType<BallScript>().BallJumping();
            }
        }
    }

    public void RotOn()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).GetComponent<RandomRotation>().enabled = true;
        }
    }
}
