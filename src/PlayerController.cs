/*
 * Runs one player per instance, picking inputs by playerPrefix and acting only while
 * CameraMove.game_state is OnPlay. Update moves the player, tracks the ground and the facing, and
 * handles firing and pausing. Touching a collectable hides it and starts Counter. If the
 * five-second countdown ends with the item still held, the player scores and the next ritual item
 * appears; the fifth one wins. A collision with layer 10 drops the held item and cancels the
 * countdown.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
public enum Direction
{
    Right = 1,
    Left = -1
};
public class PlayerController : MonoBehaviour
{

    /// <summary>
    /// This player's facing, set when it moves at full deflection.
    /// </summary>
    public Direction PlayerDirection = Direction.Left;

    private Rigidbody2D myrigidBody;

    public Transform groundChecker;
    /// <summary>
    /// Written every frame by Update and cleared by FixedUpdate after a jump, so a held stick
    /// cannot fire a second impulse before the ground check runs again.
    /// </summary>
    private bool grounded;

    public float movementSpeed;
    public float jumpForce;

    public LayerMask groundLayers;
    public LayerMask collectables;
    /// <summary>
    /// Prefix for the axis names and the choice of Tag. Any value other than P1 or P2 leaves Player
    /// at its default, Player1.
    /// </summary>
    public string playerPrefix;

    public int score;

    public Canvas CurrentTime;
    private int counter = 5;
    private float time = 3.0f;
    public Transform FireBolt;



    private Animator anim;
    Text text;
    private SpriteRenderer spriteRenderer;
    private Tag Player;
    private Coroutine counterRoutine;

    public Transform comp;
    public Collider2D colect;
    public Transform[] ritual_items;
    // Use this for initialization
    void Start()
    {
        CurrentTime.gameObject.SetActive(false);
        anim = GetComponent<Animator>();
        grounded = false;
        myrigidBody = GetComponent<Rigidbody2D>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        if (playerPrefix == "P1")
        {
            Player = Tag.Player1;
        }
        else if (playerPrefix == "P2")
        {
            Player = Tag.Player2;
        }
        // Five slots filled in order from comp's children; Counter shows them in this order, and
        // index 4 is the winning slot.
        ritual_items = new Transform[5];
        for (int i = 0; i < comp.childCount; i++)
        {
            ritual_items[i] = comp.GetChild(i);
        }
    }
    void FixedUpdate()
    {
        // Only a full deflection of the vertical axis, exactly -1, jumps here. The button jump in
        // Update is separate.
        if(CameraMove.game_state == GameState.OnPlay && grounded && Input.GetAxis(playerPrefix + "Vertical") == -1.0f )
        {
            myrigidBody.AddForce(new Vector2(0, jumpForce), ForceMode2D.Impulse);
            anim.SetTrigger("Jump");
            grounded = false;
        }
    }
    void Update()
    {
        if (CameraMove.game_state == GameState.OnPlay)
        {
            float deltaX = Input.GetAxis(playerPrefix + "Horizontal");
            // A partial tilt keeps the previous facing; flipX is true when facing right.
            if (deltaX == 1.0f || deltaX == -1.0f)
            {
                spriteRenderer.flipX = deltaX > 0;
                PlayerDirection = deltaX > 0 ? Direction.Right : Direction.Left;
            }
            anim.SetFloat("xSpeed", Mathf.Abs(deltaX));
            // Horizontal speed comes from the axis while vertical speed is kept, so gravity and
            // jump impulses carry on.
            myrigidBody.velocity = new Vector2(deltaX * movementSpeed, myrigidBody.velocity.y);

            grounded = Physics2D.OverlapCircle(groundChecker.position, 0.2f, groundLayers);
            anim.SetBool("Grounded", grounded);
            switch (Player)
            {
                case Tag.Player1:
                    if (grounded)
                    {
                        if (Input.GetKeyDown(KeyCode.Joystick1Button2))
                        {
                            // The Player1 button jump pushes with five times jumpForce, while the
                            // Player2 button jump below uses jumpForce as is.
                            myrigidBody.AddForce(new Vector2(0, jumpForce * 5), ForceMode2D.Impulse);
                            anim.SetTrigger("Jump");
                        }
                    }
                    if (Input.GetKeyDown(KeyCode.Joystick1Button3))
                        StartCoroutine(fire());
                    break;
                case Tag.Player2:
                    if (grounded)
                    {
                        if (Input.GetKeyDown(KeyCode.Joystick2Button2))
                        {
                            myrigidBody.AddForce(new Vector2(0, jumpForce), ForceMode2D.Impulse);
                            anim.SetTrigger("Jump");
                        }
                    }
                    if (Input.GetKeyDown(KeyCode.Joystick2Button3))
                        StartCoroutine(fire());
                    break;
             }

            // Every instance reads joystick 1 here, so buttons 7 to 10 pause the game from either
            // player.
            if (Input.GetKeyDown(KeyCode.Joystick1Button7))
            {
                CameraMove.game_state = GameState.Pause;
                Debug.Log("7");
            }
            if (Input.GetKeyDown(KeyCode.Joystick1Button8))
            {
                CameraMove.game_state = GameState.Pause;
                Debug.Log("8");
            }
            if (Input.GetKeyDown(KeyCode.Joystick1Button9))
            {
                CameraMove.game_state = GameState.Pause;
                Debug.Log("9");
            }
            if (Input.GetKeyDown(KeyCode.Joystick1Button10))
            {
                CameraMove.game_state = GameState.Pause;
                Debug.Log("10");
            }

            // The picked item is only hidden, not destroyed, so a hit from layer 10 can still
            // remove it; a new pickup replaces colect and restarts the countdown.
            Collider2D picked = Physics2D.OverlapCircle(transform.position, 0.5f, collectables);
            if (picked)
            {
                colect = picked;
                picked.gameObject.SetActive(false);
                CurrentTime.gameObject.SetActive(true);
                // Counter writes to this Text, so it must be fetched before the coroutine starts.
                text = CurrentTime.transform.GetChild(0).gameObject.GetComponent<Text>();
                counter = 5;
                if (counterRoutine != null)
                    StopCoroutine(counterRoutine);
                counterRoutine = StartCoroutine(Counter());
            }
        }

    }

    IEnumerator Counter()
    {
        // Shows 5 down to 0, so the countdown lasts about six seconds.
        while (counter > -1)
        {
            text.text = "" + counter;
            yield return new WaitForSeconds(1);

            counter--;
        }
        
        // Null when a layer-10 hit already removed the item, in which case nothing is scored.
        if (colect != null)
        {
            CurrentTime.gameObject.SetActive(false);
            Destroy(colect.gameObject);

            colect = null;

            score++;
            int i;
            // i is left at the index of the item just shown. If every slot is already active, i
            // ends at 5.
            for (i = 0; i < ritual_items.Length; i++)
            {
                if (!ritual_items[i].gameObject.activeSelf)
                {
                    ritual_items[i].gameObject.SetActive(true);
                    break;
                }
            }


            // Showing the fifth item leaves i at 4, which equals Length minus 1 and wins the game.
            // The case where i ends at 5 does not match.
            if (i == ritual_items.Length - 1)
            {
                Debug.Log("You Win!!!");
                CameraMove.game_state = GameState.Won;

                // After two seconds game_state becomes Pause, so CameraMove's pause handling takes
                // over once the win animation has started.
                StartCoroutine(pauseAfterWin());
                anim.SetTrigger("Win");
            }
        }

    }
    IEnumerator fire()
    {
        yield return new WaitForSeconds(0.3f);
        // Spawns 0.7 units ahead of the player on the facing side, handed the player so the bolt
        // can recognise its shooter.
        Transform tempObj = Instantiate(FireBolt, new Vector2(transform.position.x + (int)PlayerDirection * 0.7f,
                                              transform.position.y), new Quaternion());
        // The bolt reads this in its Start, which runs after this assignment, so it gets its
        // direction from this player.
        tempObj.GetComponent<FireIteration>().playerName = transform;
    }
    void OnCollisionEnter2D(Collision2D collisionInfo)
    {
        if (collisionInfo.gameObject.layer == 10 && colect != null)
        {
            CurrentTime.gameObject.SetActive(false);
            Destroy(colect.gameObject);

            colect = null;
            if (counterRoutine != null)
                StopCoroutine(counterRoutine);
        }
    }
    /// <summary>
    /// With time at 3.0 and 0.5 taken away per step, the loop runs six times and shrinks the main
    /// camera's orthographic size by 0.003 in total.
    /// </summary>
    IEnumerator camResize()
    {
        while (time > 0)
        {
            yield return new WaitForSeconds(0.0005f);

            time -= 0.5f;
            Camera.main.orthographicSize -= 0.0005f;
        }
    }

    IEnumerator pauseAfterWin(){
        yield return new WaitForSeconds(2);
        CameraMove.game_state = GameState.Pause;
    }

}
/// <summary>
/// Chooses which joystick's buttons the jump and fire keys come from.
/// </summary>
internal enum Tag
{
    Player1,
    Player2
}
