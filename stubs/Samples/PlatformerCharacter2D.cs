// Stand-in for PlatformerCharacter2D of the engine's 2D platformer sample (outside code, not here): the
// character Platformer2DUserControl drives. Move is the one member its caller calls; the character runs,
// crouches and jumps with its Rigidbody2D and shows its pose in its Animator's Speed, Ground and Crouch.
using UnityEngine;


[RequireComponent(typeof(Rigidbody2D), typeof(Animator))]
public class PlatformerCharacter2D : MonoBehaviour
{
    public float maxSpeed = 5f;         // running speed, units a second
    public float jumpSpeed = 6f;        // upward speed a jump starts with
    public float crouchSpeed = 0.4f;    // share of the running speed left when crouching
    public Transform groundCheck;       // at the feet: the ground is felt within groundRadius of it
    public float groundRadius = 0.1f;

    private Rigidbody2D body;
    private Animator anim;
    private bool grounded;


    private void Awake()
    {
        body = GetComponent<Rigidbody2D>();
        anim = GetComponent<Animator>();
    }


    private void FixedUpdate()
    {
        // On the ground when a solid collider of another object is at the feet.
        grounded = false;
        foreach (Collider2D c in Physics2D.OverlapCircleAll(groundCheck.position, groundRadius))
            if (!c.isTrigger && c.gameObject != gameObject) grounded = true;
        anim.SetBool("Ground", grounded);
    }


    public void Move(float move, bool crouch, bool jump)
    {
        anim.SetBool("Crouch", crouch);
        if (crouch) move *= crouchSpeed;
        anim.SetFloat("Speed", Mathf.Abs(move));
        body.velocity = new Vector2(move * maxSpeed, body.velocity.y);

        if (grounded && jump)
        {
            grounded = false;
            anim.SetBool("Ground", false);
            body.velocity = new Vector2(body.velocity.x, jumpSpeed);
        }
    }
}
