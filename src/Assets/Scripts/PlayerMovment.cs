/*
 * Controls the auto-running player. Each unpaused frame sets the horizontal velocity to speed
 * times difficulty, takes the score from the truncated x position, and handles jump, dash and the
 * held-down gravity pull. It listens to Actions events: OnColliderEnter stops and disables the
 * player while a door choice is shown, and OnDoorChoose re-enables it. OnUnpause restores gravity,
 * and OnGravity sets the gravity animator flag for ten seconds. Touching a trigger tagged Gameover
 * sets the static isGameOver flag, which PauseMenu also reads, and runs the game-over sequence
 * that saves the high score before raising Actions.OnGameOver.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerMovment : MonoBehaviour{
    private Rigidbody2D rb;
    
    public int speed = 10;
    private float difficulty = 1f;
    public int jump;
    public LayerMask ground;
    private Collider2D playerCollider;
    private Animator animator;
    public static int score;
    private float previousDifficulty;
    public TextMeshProUGUI scoreUI;
    public TextMeshProUGUI highScoreUI;
    public static bool isGameOver;
    [SerializeField]
    private AudioSource jumpSound;
    [SerializeField]
    private AudioSource highScoreSound;
    [SerializeField]
    private AudioSource gameOverSound;
    [SerializeField]
    private AudioSource dashSound;
    [SerializeField]
    private Button jumpButton;
    [SerializeField]
    private GameObject particleHighScore;

    private bool canDash = true;
    private bool isDashing;
    private float dashingPower = 24f;
    private float dashingTime = 0.5f;
    private float dashingCooldown = 1f;
    [SerializeField]
    private TrailRenderer trailRenderer;
    [SerializeField]
    private Button dashButton;

    public GameObject gameOver;
    public TextMeshProUGUI lastScore;
  
    private void Awake()
    {
        trailRenderer = GetComponent<TrailRenderer>();
        rb = GetComponent<Rigidbody2D>();
        playerCollider = GetComponent<Collider2D>();
        animator = GetComponent<Animator>();
        
        // These are subscribed in Awake and removed in OnDestroy, unlike OnGravity, so they still
        // fire while the component is disabled. That is how OnDoorChoose can turn the component
        // back on.
        Actions.OnColliderEnter += OnGameStateChanged;
        Actions.OnDoorChoose += OnGameStateChangedRevert;
        Actions.OnUnpause += OnGameUnpause;
        // The flag is static, so each new player instance clears it after a scene reload.
        isGameOver = false;
    }

    private void OnDestroy()
    {
        Actions.OnDoorChoose -= OnGameStateChangedRevert;
        Actions.OnColliderEnter -= OnGameStateChanged;
        Actions.OnUnpause -= OnGameUnpause;
    }
    
    private void Start()
    {
        gameOver.SetActive(false);
        lastScore.enabled = false;
    }

    private void OnEnable()
    {
        Actions.OnGravity += Gravity;
    }

    private void OnDisable()
    {
        Actions.OnGravity -= Gravity;
    }
    // Update is called once per frame
    private void Update(){
    
        // This runs only on a frame where score is exactly a multiple of 500 that has not been
        // handled yet. At score 0 the quotient 0 equals the initial previousDifficulty, so nothing
        // happens.
        if(score%500 == 0 && score/500 != previousDifficulty){
            Difficulty();
        }   

        bool isTouchingLayers = isGround();
        
        jumpButton.interactable = isTouchingLayers;

        if (!PauseMenu.isPaused && !isGameOver){

            if (Input.GetKeyDown(KeyCode.LeftShift) && canDash){
                StartCoroutine(Dash());
            }

            if (Input.GetKeyDown(KeyCode.Space)){
                if (isTouchingLayers){
                    Jumping();
                }}

            animator.SetBool("Jump", !isTouchingLayers);

            // The x velocity is rewritten every frame, so any other change to it lasts only until
            // the next Update.
            rb.velocity = new Vector2(speed * difficulty, rb.velocity.y);

            score = (int)transform.position.x;
            scoreUI.text = score.ToString();
            scoreUI.color = Color.cyan;

            // Gravity
            if (Input.GetKey(KeyCode.S) || Input.GetMouseButton(1)){ /*Keep S pressed for a stronger pull down */
                rb.gravityScale = 5f;
            }
                
            if (Input.GetKeyUp(KeyCode.S) || Input.GetMouseButtonUp(1)){  /*Releasing it restores the normal gravity */
                rb.gravityScale = 1f;
            }
        }
    }

    void Difficulty(){
        // Each step adds step × 0.005. At 500, difficulty goes from 1 to 1.005; at 1000 it goes
        // from 1.005 to 1.015, so a speed of 10 runs at 10.15.
        previousDifficulty = score/500;
        if(previousDifficulty > 0)
            difficulty += previousDifficulty * 0.005f;
    }

    private bool isGround()
    {
        return Physics2D.IsTouchingLayers(playerCollider, ground);
    }
    
    private void OnTriggerEnter2D(Collider2D collision) {
        if(collision != null && collision.CompareTag("Gameover")){
            isGameOver = true;
            StartCoroutine(Gameover());
        }
    }

    public IEnumerator Gameover()
    {
        dashButton.interactable = false;
        gameOverSound.Play();
        scoreUI.enabled = false;
        lastScore.enabled = true;    
        gameOver.SetActive(true);
        lastScore.color = Color.magenta;
        lastScore.text = " Score:" + score.ToString();
        
        // GetInt returns 0 when no high score is saved, so the first positive score becomes the
        // high score.
        int highScore = PlayerPrefs.GetInt("HighScore");
            
        if (highScore < score){
            particleHighScore.SetActive(true);
            PlayerPrefs.SetInt("HighScore", score);
            highScore = score;
            highScoreSound.Play();
        }

        highScoreUI.text += highScore.ToString();
        // Stopping the player disables this component, but the coroutine keeps running, so
        // OnGameOver is still raised two seconds later.
        OnGameStateChanged();

        yield return new WaitForSeconds(2);
        Actions.OnGameOver();
    }

    private void Gravity()
    {
        animator.SetBool("gravity", true);
        Invoke("DisableGravity", 10f);
    }

    private void DisableGravity()
    {
        animator.SetBool("gravity", false);
    }
    
    public void Jumping()
    {
        if(isGround()){
            rb.velocity = new Vector2(rb.velocity.x, jump);
            jumpSound.Play();
        }
    }

    public void DashButton()
    {
        if (!isGameOver){
            StartCoroutine(Dash());
        }
    }
    private IEnumerator Dash()
    {
        dashButton.interactable = false;
        canDash = false;
        isDashing = true;
        rb.gravityScale = 0f;
        // localScale.x sets the dash direction and grows with the grow power-up; for example, a
        // scale of 3 gives a dash speed of 72.
        rb.velocity = new Vector2(transform.localScale.x * dashingPower, 0f);
        trailRenderer.emitting = true;
        dashSound.Play();
        yield return new WaitForSeconds(dashingTime);
        trailRenderer.emitting = false;
        rb.gravityScale = 1f;
        isDashing = false;
        yield return new WaitForSeconds(dashingCooldown);
        canDash = true;
        dashButton.interactable = true;
    }

    private void OnGameStateChanged()
    {
        speed = 0; //changing state to run to stop by speed
        rb.velocity *= speed; //movement stops
        rb.gravityScale = 0f;
        this.enabled = false;
    }

    private void OnGameStateChangedRevert()
    {
        this.enabled = true;
        speed = 10;
        // The velocity was zeroed when the player stopped, so scaling it keeps it at zero. Update
        // sets the x velocity again on the next frame, now that the component is enabled.
        rb.velocity *= speed;
        rb.gravityScale = 1f;
    }

    private void First()
    {
        this.enabled = true;
    }

    private void OnGameUnpause()
    {
        rb.gravityScale = 1f;
    }
}
