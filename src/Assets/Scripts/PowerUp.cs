/*
 * Runs a power-up pickup. When the player touches it, Actions.OnColliderEnter stops the run and a
 * door panel opens on the canvas. One or two of three doors are marked as rewarding, and one of
 * three effects is picked: grow by multipler, shrink by it, or reverse world gravity. When
 * OnDoorChoose is raised, the panel is destroyed; if the chosen door holds the power, the picked
 * effect runs for duration seconds and then calls PowerEnd. PowerEnd raises OnPowerEnd, which lets
 * the ground spawner place another power-up, and destroys this object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PowerUp : MonoBehaviour {
    // what should happen when player touches it

    public float multipler = 3f;
    public float duration = 10f;
    private float lifeSpan = 20f;
    public GameObject pickUpEffect;
    public GameObject doorPanal;
    public GameObject canvas;
    public GameObject camera;
    private GameObject door;
    /// <summary>
    /// One entry per door, written on each pickup according to the door's child position in the
    /// panel.
    /// </summary>
    private bool[] doorHavingPower = new bool[3];
    private List<IEnumerator> powerUps;
    private float timer;

    private int randomPower;
    private int powerDoor;
    private int secondPowerDoor;
    private bool ifRightDoor;
    private bool playerGotThePower;

    [SerializeField]
    private AudioSource powerUpSound;
    [SerializeField]
    private AudioSource gravitySound;
    [SerializeField]
    private AudioSource powerOverSound;
    [SerializeField]
    private AudioSource correctDoor;
    [SerializeField]
    private AudioSource wrongDoor;

    public static int doorNo = -1;
    private void OnEnable()
    {
        Actions.OnDoorChoose += DoorDestroy;
        Actions.OnDoorChoose += PowerAfterDoor;
    }

    private void OnDisable()
    {
        Actions.OnDoorChoose -= DoorDestroy;
        Actions.OnDoorChoose -= PowerAfterDoor;
    }

    private void OnDestroy()
    {
        // Restores normal gravity, so destroying the object during the reversed-gravity effect
        // does not leave the world upside down.
        Physics2D.gravity = new Vector2(0, -9.81f);
    }
    // Start is called before the first frame update
    private void Start()
    {
        powerUps = new List<IEnumerator>();
        timer = lifeSpan;


        Scene scene = SceneManager.GetActiveScene();
        GameObject[] rootObjects = scene.GetRootGameObjects();

        foreach(GameObject root in rootObjects){
            if (root.name == "Main Camera")
                camera = root;
            if (root.name == "Canvas") {
                canvas = root;
                // The loop stops at Canvas, so a Main Camera root listed after it is not picked up
                // here.
                return;
            }
        }
        return;
    }

    // Update is called once per frame
    private void Update()
    {
        // score is the player's truncated x, so an untaken power-up ends once the player is more
        // than 20 units past it. For example, a power-up at x 100 goes when the score reaches 121.
        if (PlayerMovment.score - transform.position.x > lifeSpan && !playerGotThePower)
        {
            PowerEnd();
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision != null && collision.CompareTag("Player")){
            
            // The three coroutines are created once and stored unstarted; randomPower later picks
            // which one StartCoroutine runs.
            if (powerUps.Count == 0){
                powerUps.Add(Pickup(collision));
                powerUps.Add(PickupDebuff(collision));
                powerUps.Add(PickupDebuffGravity(collision));
            }

            door = Instantiate(doorPanal, canvas.transform);
            door.SetActive(true);
            Actions.OnColliderEnter();

            //just destory power up not ground
            gameObject.GetComponent<SpriteRenderer>().enabled = false;

            Transform doorHoldingChildren = door.GetComponent<Transform>();
            
            int location = 0;
            // Random.Range with ints excludes 3, so each index is 0–2. The two may match, so one
            // or two doors carry the power: 0 and 2 mark doors 0 and 2, while 1 and 1 mark only
            // door 1.
            powerDoor = UnityEngine.Random.Range(0, 3);
            secondPowerDoor = UnityEngine.Random.Range(0, 3);

            Debug.Log(powerDoor.ToString() + "     " + secondPowerDoor.ToString());
            foreach (Transform childDoor in doorHoldingChildren){
                
                if(location == powerDoor || location == secondPowerDoor){ //for 3 doors
                    doorHavingPower[location] = true;
                }
                else{
                    doorHavingPower[location] = false;
                }                
                location++;
            }
            
            randomPower = UnityEngine.Random.Range(0, 3);
            // Disabling the collider keeps a second trigger from opening another door panel.
            GetComponent<BoxCollider2D>().enabled = false;
            
        }
    }

    private void PowerAfterDoor()
    {
        // doorNo must be 0–2 when OnDoorChoose is raised. After a wrong door, playerGotThePower
        // stays false, so Update later removes the power-up once its lifespan passes.
        if(doorHavingPower[doorNo] == true){

            camera.transform.GetChild(1).gameObject.SetActive(true);
            correctDoor.Play();
            StartCoroutine(powerUps[randomPower]);
            Invoke("ParticleEffectOver", 2f);
        }
        else{
            wrongDoor.Play();
        }               
    }

    void ParticleEffectOver()
    {
        camera.transform.GetChild(1).gameObject.SetActive(false);
    }

    private void DoorDestroy()
    {
        Destroy(door);
    }
    
    /// <summary>
    /// For adding reward or power on touch
    /// </summary>
    /// <param name="player"></param>
    private IEnumerator Pickup(Collider2D player)
    {
        playerGotThePower = true;
        yield return new WaitForSeconds(0.2f);
        //do something with the player
        player.transform.localScale *= multipler;

        //to disable the power up upon collecting it
        GetComponent<SpriteRenderer>().enabled = false;

        Actions.OnPickup();

        TimerCounter.Instance.ResetTimer();
        // WaitForSeconds uses scaled time, so pausing stretches the effect; with multipler 3, a
        // scale of 1 becomes 3 and returns to 1 afterwards.
        yield return new WaitForSeconds(duration);
        player.transform.localScale /= multipler;
        powerOverSound.Play();

        yield return new WaitForSeconds(1);
        PowerEnd();
    }

    /// <summary>
    /// to decrease by 3
    /// </summary>
    /// <param name="player"></param>
    private IEnumerator PickupDebuff(Collider2D player)
    {
        playerGotThePower = true;
        yield return new WaitForSeconds(0.2f);
        //do something with the player
        player.transform.localScale /= multipler;

        //to disable the power up upon collecting it
        GetComponent<SpriteRenderer>().enabled = false;
        Actions.OnPowerDebuff();


        TimerCounter.Instance.ResetTimer();
        yield return new WaitForSeconds(duration);
        // Shrinking and restoring use the same factor, so a scale of 1 goes to 0.333… and back to
        // 1.
        player.transform.localScale *= multipler;
        powerOverSound.Play();

        yield return new WaitForSeconds(1);
        PowerEnd();
    }

    private IEnumerator PickupDebuffGravity(Collider2D player)
    {
        playerGotThePower = true;
        yield return new WaitForSeconds(0.2f);
        //do something with the player
        
        Physics2D.gravity = new Vector2(0, 9.81f);

        //to disable the power up upon collecting it
        GetComponent<SpriteRenderer>().enabled = false;
        Actions.OnGravity();

        TimerCounter.Instance.ResetTimer();
        yield return new WaitForSeconds(duration);

        // Physics2D.gravity is global, so the flip affects every rigidbody until it is reset here
        // or in OnDestroy.
        Physics2D.gravity = new Vector2(0, -9.81f);
        Actions.OnGravityExit();
        powerOverSound.Play();

        yield return new WaitForSeconds(1);
        PowerEnd();
    }

    private void PowerEnd()
    {
        // Raised before Destroy; the ground spawner clears its power-up list on this event.
        Actions.OnPowerEnd();
        Destroy(gameObject);
    }
}
