/*
 * Controls a 2D character. FixedUpdate aims the hand at the mouse and mirrors the body when the
 * mouse is to the left, then ray-tests for ground, then applies walking and jumping. Update then
 * picks an animation from values that FixedUpdate left behind: grounded, moveInput and
 * aimBackWards, plus the rigidbody's vertical speed. Horizontal motion is kept in its own velocity
 * and applied through the transform. Vertical motion comes from the rigidbody.
 */
using UnityEngine;

public class PlayerScript : MonoBehaviour
{
    /*
     * Componentes
     */
    private Rigidbody2D rb2D;
    private Animator animator;
    private BoxCollider2D bc2D;
    /*
     * Animaciones
     */
    int idle = Animator.StringToHash("Idle");
    int walk = Animator.StringToHash("Walk");
    int reverseWalk = Animator.StringToHash("ReverseWalk");
    int jumpUp = Animator.StringToHash("JumpUp");
    int jumpMax = Animator.StringToHash("JumpMax");
    int jumpDown = Animator.StringToHash("JumpDown");
    /*
     * Controles
     */
    [Header("Controles : ")]
    [SerializeField] private KeyCode upKeyCode;
    [SerializeField] private KeyCode downKeyCode;
    [SerializeField] private KeyCode leftKeyCode;
    [SerializeField] private KeyCode rightKeyCode;
    [SerializeField] private KeyCode InteractKeyCode;
    [SerializeField] private KeyCode JumpKeyCode;
    /*
     * Variables de Movimiento
     */
    [Header("Variables de Movimiento : ")]
    [SerializeField] private float speed;
    [SerializeField] private float walkAcceleration;
    [SerializeField] private float groundDeceleration;
    [SerializeField] private float airAcceleration;
    [SerializeField] private float airDeceleration;
    /// <summary>
    /// Only x is ever assigned, so the Translate in movement moves the body sideways and y stays
    /// zero.
    /// </summary>
    private Vector2 velocity;
    private float moveInput;
    private bool grounded;
    /*
     * Variables de Salto
     */
    [Header("Variables de Salto : ")]
    [SerializeField] public LayerMask layerForJump;
    [SerializeField] private float jumpHeight;
    [SerializeField] private float extendRayCast;
    /// <summary>
    /// True while a jump may still be held. It is rearmed on every grounded step and lost as soon
    /// as the jump key is up.
    /// </summary>
    private bool holdJump;
    /*
     * Animaciones de los miembros
     */
    [Header("Animaciones : ")]
    [SerializeField] private bool equipped;
    [SerializeField] private GameObject staticFrontArm;
    [SerializeField] private GameObject staticBackArm;
    [SerializeField] private GameObject head;
    [SerializeField] private GameObject handObject;
    [SerializeField] private SpriteRenderer MetalBall;
    /// <summary>
    /// Hash of the animator state to play. Animations sets it each Update and applies it at once.
    /// </summary>
    private int state;
    private bool aimBackWards;

    // Start is called before the first frame update
    void Start()
    {
        rb2D = GetComponent<Rigidbody2D>();
        bc2D = GetComponent<BoxCollider2D>();
        animator = GetComponent<Animator>();
    }

    void Update()
    {
        Animations();
    }

    void FixedUpdate()
    {
        rotateArms();
        // Grounded is refreshed before movement, so acceleration and jump use this step's check.
        // Animations reads whatever value the last fixed step left.
        grounded = IsGrounded();
        movement();
    }

    private void Animations()
    {
        if (grounded)
        {
            // Moving toward the side being aimed at plays walk, and moving away from it plays
            // reverseWalk. For example, pressing right while aiming left gives reverseWalk.
            if (moveInput > 0)
            {
                if (aimBackWards)
                {
                    state = reverseWalk;
                }
                else
                {
                    state = walk;
                }
            }
            else if (moveInput < 0)
            {
                if (aimBackWards)
                {
                    state = walk;
                }
                else
                {
                    state = reverseWalk;
                }
            }
            else
            {
                state = idle;
            }
        }
        else
        {
            // Above 1 is rising, from 0.1 to 1 is near the peak, and below -0.1 is falling. For
            // speeds from -0.1 to 0.1, or exactly 1, no branch matches and the previous state is
            // replayed.
            if (rb2D.velocity.y > 1)
            {
                state = jumpUp;
            }
            else if (rb2D.velocity.y > 0.1 && rb2D.velocity.y < 1)
            {
                state = jumpMax;
            }
            else if (rb2D.velocity.y < -0.1)
            {
                state = jumpDown;
            }
        }

        // A zero-length crossfade on layer 0, so the state switches immediately.
        animator.CrossFade(state, 0, 0);
    }

    private void movement()
    {
        // Unsmoothed axis value; keyboard input gives -1, 0 or 1.
        moveInput = Input.GetAxisRaw("Horizontal");

        // Set acceleration
        float acceleration = grounded ? walkAcceleration : airAcceleration;
        float deceleration = grounded ? groundDeceleration : airDeceleration;

        if (moveInput != 0)
        {
            // Example: speed 5, walkAcceleration 20 and a 0.02 s step change velocity.x by at most
            // 0.4 per step, so top speed is reached in 13 steps.
            velocity.x = Mathf.MoveTowards(velocity.x, speed * moveInput, acceleration * Time.fixedDeltaTime);
        }
        else
        {
            velocity.x = Mathf.MoveTowards(velocity.x, 0, deceleration * Time.fixedDeltaTime);
            state = idle;
        }

        //jump
        if (grounded)
        {
            // Landing rearms the jump. The check below then keeps it armed only while the jump key
            // stays down without a break.
            holdJump = true;
        }
        if (Input.GetKey(JumpKeyCode) && holdJump)
        {
            holdJump = true;
        }
        else
        {
            holdJump = false;
        }
        if (holdJump && grounded)
        {
            // jumpHeight is set as an upward speed, not a height. Holding the key keeps
            // relaunching on every grounded step.
            rb2D.velocity = new Vector2(rb2D.velocity.x, jumpHeight);
        }
        else if (!holdJump)
        {
            // Releasing jump while still rising halves the upward speed on each fixed step, which
            // cuts the jump short.
            if (rb2D.velocity.y > 0)
            {
                rb2D.velocity = new Vector2(rb2D.velocity.x, rb2D.velocity.y / 2);
            }
            holdJump = false;
        }

        transform.Translate(velocity * Time.fixedDeltaTime);
    }

    private void rotateArms()
    {
        // Angle from the player to the mouse, from 0 to 360 degrees. Rotate may then mirror it.
        float angle = MouseDirectionAngle();
        angle = Rotate(angle);

        if (equipped)
        {
            // Only the hand depends on equipped. Facing and flipping in Rotate happen either way.
            handObject.transform.localRotation = Quaternion.Euler(0, 0, angle);
        }
    }

    private float Rotate(float angle)
    {
        // Strictly between 90 and 270 means the mouse is left of the player. The angle is mirrored
        // (135 → 45, 200 → -20) because the whole body is flipped by x scale -1, so the hand still
        // turns as if facing right.
        if (angle > 90 && angle < 270)
        {
            aimBackWards = true;
            angle = 180 - angle;
            transform.localScale = new Vector3(-1f, transform.localScale.y);
            MetalBall.flipX = true;
        }
        else
        {
            aimBackWards = false;
            transform.localScale = new Vector3(1f, transform.localScale.y);
            MetalBall.flipX = false;
        }

        return angle;
    }

    private float MouseDirectionAngle()
    {
        float cathetus = Camera.main.ScreenToWorldPoint(Input.mousePosition).x - transform.position.x;
        // Atan2 returns -180 to 180. Negatives are moved up by 360, so straight down (-90) becomes
        // 270.
        float angle = Mathf.Atan2(Camera.main.ScreenToWorldPoint(Input.mousePosition).y - transform.position.y, cathetus) * Mathf.Rad2Deg;
        if (angle < 0)
        {
            angle += 360;
        }
        return angle;
    }

    private bool IsGrounded()
    {
        // Casts downward from the bottom centre of the box, then from the bottom-left corner, then
        // from the bottom-right corner, each only if the previous ray missed. Each ray is
        // extendRayCast long and hits only colliders on layerForJump.
        RaycastHit2D hit    = Physics2D.Raycast(new Vector2(bc2D.bounds.center.x, bc2D.bounds.center.y - bc2D.bounds.extents.y), Vector2.down, extendRayCast, layerForJump);
        Debug.DrawRay(new Vector3(bc2D.bounds.center.x, bc2D.bounds.center.y - bc2D.bounds.extents.y), Vector2.down * extendRayCast, Color.red);
        if(hit.collider == null)
        {
            hit = Physics2D.Raycast(new Vector2(bc2D.bounds.center.x - bc2D.bounds.extents.x, bc2D.bounds.center.y - bc2D.bounds.extents.y), Vector2.down, extendRayCast, layerForJump);
            Debug.DrawRay(new Vector3(bc2D.bounds.center.x - bc2D.bounds.extents.x, bc2D.bounds.center.y - bc2D.bounds.extents.y), Vector2.down * extendRayCast, Color.green);
        }
        if (hit.collider == null)
        {
            hit = Physics2D.Raycast(new Vector2(bc2D.bounds.center.x + bc2D.bounds.extents.x, bc2D.bounds.center.y - bc2D.bounds.extents.y), Vector2.down, extendRayCast, layerForJump);
            Debug.DrawRay(new Vector3(bc2D.bounds.center.x + bc2D.bounds.extents.x, bc2D.bounds.center.y - bc2D.bounds.extents.y), Vector2.down * extendRayCast, Color.green);
        }
        return hit.collider != null;
    }

    public void reposition()
    {
        // Teleports to (50, 1000) and makes the body dynamic, so gravity and collisions act on it
        // again.
        transform.position = new Vector3(50,1000);
        rb2D.bodyType = RigidbodyType2D.Dynamic;
    }
}
