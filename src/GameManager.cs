/*
 * Runs the level's UI and flow. On load it reads the saved level and best score from PlayerPrefs,
 * finds the platforms by tag and paints the scene with the palette for that level. Each frame the
 * progress slider eases toward desPlat, which BallScript raises as platforms break. GameOver and
 * LevelComplete save a higher score and show their panels. Revive undoes GameOver's display and
 * restarts the ball's bounce and the container's rotation, while NextLevel saves the next level
 * and reloads scene 0.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    public GameObject BallBreaking ,ScorePart ,ComboPart;
    GameObject PlayerBall;

    public Text currentLevel, nextLevel , scoreTxt ,compPercent ,highScoreTxt;
    [HideInInspector]
    public float noOfPlat , desPlat;
    public Text[] bgColorTxt;
    public Image[] bgColorImg;
    public Slider progressSlider;
    public GameObject MainMenu, LevComp,GamOver;
    public Color[] InnerPlatformColor , OuterPlatformColor , MidPoleColor , BGColor;
    GameObject[] InnerPlatform, OuterPlatform;
    GameObject MidPole;
    void Awake()
    {
        // A missing key reads as 0 from PlayerPrefs, so a first run shows best 0 and level 0.
        highScoreTxt.text = "BEST : "+PlayerPrefs.GetInt("HighScore").ToString();
        progressSlider.value = 0;
     PlayerBall = GameObject.FindGameObjectWithTag("Player");
        currentLevel.text = PlayerPrefs.GetInt("Level").ToString();
        nextLevel.text = (PlayerPrefs.GetInt("Level")+1).ToString();
      
        // Tag lookups find only active objects, so these arrays hold the platforms present when
        // the scene awakes.
        InnerPlatform = GameObject.FindGameObjectsWithTag("PlatformIn");
        OuterPlatform = GameObject.FindGameObjectsWithTag("PlatformOut");

        ColorSet();
    }
     void Start()
    {
        PlayerBall = GameObject.FindGameObjectWithTag("Player");
        

        progressSlider.maxValue = noOfPlat;
        ScoreSet();
       
    }

    // Update is called once per frame
    void Update()
    {
        if(Input.GetMouseButtonDown(0))
        {
            MainMenu.SetActive(false);
        }

        // The Delete key wipes all saved data, including level and best score.
        if(Input.GetKeyDown(KeyCode.Delete))
        {
            PlayerPrefs.DeleteAll();
            print("PlayerPrefs Del");
        }
        // Moves 5% of the remaining gap per frame: from 0 toward 10 the value becomes 0.5, then
        // 0.975, approaching without overshoot.
        progressSlider.value = Mathf.Lerp(progressSlider.value, desPlat,.05f);
    }

    public void ScoreSet()
    {
        scoreTxt.text = ScoreManager._ScoreInstance.Score.ToString();
    }

    public void GameOver()
    {
        // Only a strictly higher score replaces the stored best.
        if (PlayerPrefs.GetInt("HighScore") < ScoreManager._ScoreInstance.Score)
        {
            PlayerPrefs.SetInt("HighScore" , ScoreManager._ScoreInstance.Score);
        }
        PlayerBall.SetActive(false);
      
        Instantiate(BallBreaking ,new Vector3(0,-5.4f,-1.7f),Quaternion.identity);
        GamOver.SetActive(true);

        // Floors the share of broken platforms: 7 of 20 gives "35 % Complete".
        compPercent.text = Mathf.FloorToInt (( desPlat / noOfPlat) * 100) + " % Complete";
        // On the game-over screen the slider parts and the score take the background color; Revive
        // sets them back to white.
        progressSlider.transform.GetChild(0).GetChild(0).GetComponent<Image>().color = Camera.main.backgroundColor;
        progressSlider.transform.GetChild(0).GetChild(1).GetComponent<Image>().color = Camera.main.backgroundColor;
        progressSlider.transform.GetChild(1).GetChild(0).GetComponent<Image>().color = new Color(Camera.main.backgroundColor.r, Camera.main.backgroundColor.g, Camera.main.backgroundColor.b, .8f);
        scoreTxt.color = Camera.main.backgroundColor;


        scoreTxt.fontSize = 170;
    }

    public void LevelComplete()
    {
        if (PlayerPrefs.GetInt("HighScore") < ScoreManager._ScoreInstance.Score)
        {
            PlayerPrefs.SetInt("HighScore", ScoreManager._ScoreInstance.Score);
        }

        LevComp.SetActive(true);

    }

    public void Revive()
    {
        PlayerBall.SetActive(true);
        // Calling BallJumping directly restarts the jump loop that the click paused.
        FindObjectOfType<BallScript>().BallJumping();
        FindObjectOfType<PlatformContainer>().RotOn();
        Destroy(GameObject.FindGameObjectWithTag("Respawn"));
        GamOver.SetActive(false);

        progressSlider.transform.GetChild(0).GetChild(0).GetComponent<Image>().color =Color.white;
        progressSlider.transform.GetChild(0).GetChild(1).GetComponent<Image>().color = Color.white;
        progressSlider.transform.GetChild(1).GetChild(0).GetComponent<Image>().color = new Color(1, 1, 1, .8f);
        scoreTxt.color = Color.white;


        scoreTxt.fontSize = 90;
    }

    public void NextLevel()
    {
        // The level advances before the reload, so Awake in the new scene reads the new value.
        PlayerPrefs.SetInt("Level", PlayerPrefs.GetInt("Level") + 1);
        SceneManager.LoadScene(0);
    }

   void ColorSet()
    {
        // The palette index is (level − 1) mod 20: j runs 1..20 and i visits j, j+20, j+40…, so
        // level 23 matches j = 3 and uses index 2. Levels below 1 match nothing and keep the
        // scene's colors, and each color array needs 20 entries.
        for (int j = 1; j < 21; j++)
        {
            for (int i = j; i < 50000; i += 20)
            {
                if (PlayerPrefs.GetInt("Level") == i )
                {
                    
                    GameObject.FindGameObjectWithTag("FirstPlatform").GetComponent<MeshRenderer>().material.color = InnerPlatformColor[j- 1];
                   
                    for (int k = 0; k < InnerPlatform.Length; k++)
                    {
                        // Inner platforms take OuterPlatformColor, while outer ones take
                        // InnerPlatformColor, like the first platform.
                        InnerPlatform[k].GetComponent<MeshRenderer>().material.color = OuterPlatformColor[j - 1];
                    }

                 
                  
                    for (int g = 0; g < OuterPlatform.Length; g++)
                    {
                        OuterPlatform[g].GetComponent<MeshRenderer>().material.color = InnerPlatformColor[j - 1];
                    }

                    GameObject.Find("MidPole").GetComponent<MeshRenderer>().material.color = MidPoleColor[j - 1];
                    Camera.main.backgroundColor = BGColor[j - 1];

                    currentLevel.color = BGColor[j - 1];
                    // The shadows and the next-level badge follow the background color too.
                    currentLevel.transform.parent.GetComponent<Shadow>().effectColor = BGColor[j - 1];
                    nextLevel.transform.parent.parent.GetComponent<Shadow>().effectColor = BGColor[j - 1];
                    nextLevel.transform.parent.GetComponent<Image>().color = BGColor[j - 1];

                    for(int r = 0; r < bgColorTxt.Length; r++)
                    {
                        bgColorTxt[r].color = BGColor[j - 1];
                    }

                    for (int r = 0; r < bgColorImg.Length; r++)
                    {
                        bgColorImg[r].color = BGColor[j - 1];
                    }
                }
            }

        }
    }
}
