/*
 * Drives the bouncing ball. A DOTween jump in place repeats through its OnComplete callback, and
 * each landing turns the platforms passed since the last bounce into score. Trigger contacts with
 * outer platforms count those passes, break the platform into particles and advance
 * GameManager.desPlat for the progress bar. A click pauses the bounce and drops the ball onto the
 * platform below, and a raycast decides whether that ends the game. CheckCOl sets
 * PlatformContainer.canMove from the surface under the ball and detects the last platform.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BallScript : MonoBehaviour
{

    public GameObject PlatContainer;
    public GameObject Splash;
    GameManager gm;

    [HideInInspector]
    public bool Completed;

    /// <summary>
    /// Counts outer platforms passed since the last landing; BallJumping turns it into score and
    /// resets it to zero.
    /// </summary>
    int sco;

    float jumpTime = 0.8f;
    float jumpHeight = 1.2f;

    // Start is called before the first frame update
    void Start()
    {
        gm = FindObjectOfType<GameManager>();

        // Jumps to its own position with one hop, so the ball bounces in place; OnComplete calls
        // BallJumping, which starts the next jump and so forms the bounce loop.
        transform.DOJump(transform.position ,jumpHeight ,1 ,jumpTime,false).OnComplete(BallJumping).SetEase(Ease.Flash);
        transform.DOShakeScale(jumpTime ,new Vector3(0,.3f,0));
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
          
            // Pausing stops the jump before it completes, so BallJumping is not reached and the
            // bounce halts until something calls it again.
            transform.DOPause();
            transform.DOMove(new Vector3(0, -5, -1.7f), 0.02f);
            transform.DOScale(Vector3.one, .01f);
            RaycastHit hit;
            if (Physics.Raycast(transform.position, transform.TransformDirection(Vector3.down), out hit, Mathf.Infinity))
            {
                if (hit.collider.tag == ("PlatformIn"))
                {
                    // The short delay lets the 0.02 s drop finish before the game-over sound and
                    // screen.
                    Invoke("ClickColCheck",.05f);
                }

            }
           

        }
    }

    void ClickColCheck()
    {
        AudioManager._AudioInstance.PlatformIn.Play();
        print("GameOver");
        gm.GameOver();
    }
    public void BallJumping()
    {
        // Once Completed is set, the loop ends here because no new jump is started.
        if(!Completed) { 
        if (sco != 0)
        {
                // A combo label appears only when more than one platform was passed in a single
                // bounce.
                if(sco >1)
                {
                    GameObject combo = Instantiate(gm.ComboPart, new Vector3(-1.5f, -1.8f, -2f), Quaternion.identity);
                     combo.transform.GetChild(0).GetComponent<Text>().text = sco.ToString() ;
                }

            GameObject sc = Instantiate(gm.ScorePart, new Vector3(-1.5f, -4f, -2f), Quaternion.identity);
                // Scales by level after the combo label already shows the raw count: 3 platforms
                // at level 2 show combo 3 and "+ 6".
                sco = sco * PlayerPrefs.GetInt("Level");
                sc.transform.GetChild(0).GetComponent<Text>().text = "+ " + sco.ToString();
            ScoreManager._ScoreInstance.Score += sco;

            gm.ScoreSet();
            sco = 0;
        }

        AudioManager._AudioInstance.BalBounce.Play();

        GameObject g = Instantiate(Splash, new Vector3(0, -5.5f, -1.7f), Quaternion.Euler(90, 0, 0));
        // Parenting the splash to the container's first child makes it move with that object.
        g.transform.parent = PlatContainer.transform.GetChild(0);
        transform.DOJump(transform.position, jumpHeight, 1, jumpTime,false).OnComplete(BallJumping).SetEase(Ease.Flash);
             transform.DOShakeScale(jumpTime, new Vector3(0, .3f, 0));

        }
    }

    public void CheckCOl()
    {
        RaycastHit hit;
        if (Physics.Raycast(transform.position, transform.TransformDirection(Vector3.down), out hit, Mathf.Infinity))
        {
            Debug.DrawRay(transform.position, transform.TransformDirection(Vector3.down) * hit.distance, Color.yellow);
            // The surface under the ball sets whether PlatformContainer may move: inner platforms
            // block it, while outer and first platforms allow it.
            if ( hit.collider.tag == ("PlatformIn"))
            {
                
                FindObjectOfType<PlatformContainer>().canMove = false;

                    }
            else if (hit.collider.tag == ("PlatformOut") || hit.collider.tag == "FirstPlatform")
            {
                FindObjectOfType<PlatformContainer>().canMove = true;
            }
            else if(hit.collider.tag == "LastPlatform")
            {
                AudioManager._AudioInstance.LevComp.Play();
                gm.LevelComplete();
                print("Level Completed");
                // Makes the same drop as a click, but Completed also keeps BallJumping from
                // resuming the bounce.
                transform.DOPause();
                transform.DOMove(new Vector3(0, -5, -1.7f), 0.02f);
                Instantiate(Splash, new Vector3(0, -5.5f, -1.7f), Quaternion.Euler(90, 0, 0));
                transform.DOScale(Vector3.one ,.01f);
                Completed = true;
                FindObjectOfType<PlatformContainer>().canMove = false;
            }
        }
    }

    private void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "PlatformOut")
        {
            sco++;
            AudioManager._AudioInstance.PlatformOut.Play();
            gm.desPlat++;

            // Both particle children are detached and tinted with their mesh's color before the
            // parent is destroyed, so the burst outlives the platform.
            col.transform.parent.GetChild(0).gameObject.SetActive(true);
                col.transform.parent.GetChild(0).GetComponent<ParticleSystem>().startColor = col.transform.parent.GetComponent<MeshRenderer>().material.color;
                col.transform.parent.GetChild(0).parent = null;

            col.transform.GetChild(0).gameObject.SetActive(true);
            col.transform.GetChild(0).GetComponent<ParticleSystem>().startColor = col.transform.GetComponent<MeshRenderer>().material.color;
            col.transform.GetChild(0).parent = null;

                Destroy(col.transform.parent.gameObject);
          
        }

        // The first platform breaks the same way but adds no score or progress.
        if (col.gameObject.tag == "FirstPlatform")
        {
            AudioManager._AudioInstance.PlatformOut.Play();
            col.transform.GetChild(0).gameObject.SetActive(true);
            col.transform.GetChild(0).GetComponent<ParticleSystem>().startColor = col.transform.GetComponent<MeshRenderer>().material.color;
            col.transform.GetChild(0).parent = null;

            Destroy(col.gameObject);
        }
    }

}
