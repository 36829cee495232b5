/*
 * Decides the player's fate from 2D physics contacts. Each collision plays a hit sound, may push
 * the body away from a wall, and records in four crush flags which sides are pressed. Exits clear
 * those flags. Pressure from opposite sides at once, a deadly corrupted folder or falling below y
 * -10 calls Lose on the GameManager and destroys the player. Entering the RecycleBin trigger calls
 * Win. Contacts with objects and corrupted folders choose their side through SetCrush.
 */
using UnityEngine;

public class Player : MonoBehaviour
{
    public const float INIT_SPEED = 1.5f;
    private float currSpeed = INIT_SPEED;
    private Rigidbody2D rb;
    /// <summary>
    /// Size of each wall push-back; ForceMode2D.Impulse applies it at once rather than over time.
    /// </summary>
    public const float pushForce = 1.0f;
    public Window window;
    private SpriteRenderer sr;

    /// <summary>
    /// A flag is true while something presses from that side; both flags of the left-right or
    /// top-bottom pair set means the player is crushed.
    /// </summary>
    private bool leftCrush = false;
    private bool rightCrush = false;
    private bool topCrush = false;
    private bool bottomCrush = false;

    void Start()
    {
        rb = GetComponent<Rigidbody2D>();
        sr = GetComponent<SpriteRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        // Destroying the object right after Lose keeps this check from firing again next frame.
        if (transform.position.y < -10)
        {
            GameManager.GetInstance().Lose();
            Destroy(gameObject);
        }
    }

    public void OnCollisionEnter2D(Collision2D other)
    {
        // Played for every collision, including ones that end the round.
        GameManager.GetInstance().PlayHit();
        if (other.gameObject.tag == "RightWall")
        {
            rb.AddForce(Vector2.left * pushForce, ForceMode2D.Impulse);
            rightCrush = true;
        }
        else if (other.gameObject.tag == "LeftWall")
        {
            rb.AddForce(Vector2.right * pushForce, ForceMode2D.Impulse);
            leftCrush = true;
        }
        else if (other.gameObject.tag == "BottomWall" && window.isBouncy())
        {
            // The bottom wall pushes up and sets its flag only while the window reports bouncy;
            // otherwise no branch matches that tag, so no flag is set.
            rb.AddForce(Vector2.up * pushForce, ForceMode2D.Impulse);
            bottomCrush = true;
        }
        else if (other.gameObject.tag == "TopWall")
        {
            // The top wall sets its flag but gives no push.
            topCrush = true;
        }
        else if (other.gameObject.tag == "Corrupted")
        {
            // A deadly folder ends the game, and nothing more of this contact is handled.
            if (other.gameObject.GetComponent<CorruptedFolder>().isDeadly())
            {
                GameManager.GetInstance().Lose();
                Destroy(gameObject);
                // Returning also keeps the crush check below from calling Lose a second time.
                return;
            }
            // In the player's local space the sign of the position shows the side, so (-2, 0.5)
            // marks leftCrush.
            Vector2 pos = transform.InverseTransformPoint(other.transform.position);
            SetCrush(pos, true);
        }
        else if (other.gameObject.tag == "Object")
        {
            Vector2 pos = transform.InverseTransformPoint(other.transform.position);
            SetCrush(pos, true);
        }
        Debug.Log("LR Crush Counter: " + leftCrush.ToString() + ", " + rightCrush.ToString());
        Debug.Log("TB Crush Counter: " + topCrush.ToString() + ", " + bottomCrush.ToString());
        // Checked after every contact, so an object touching the left while the right wall is
        // still in contact ends the round.
        if ((leftCrush && rightCrush) || (bottomCrush && topCrush)){
            Debug.Log("Crushed! ");
            GameManager.GetInstance().Lose();
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// BottomWall clears its flag on exit even if it was never set because the window was not
    /// bouncy.
    /// </summary>
    public void OnCollisionExit2D(Collision2D other)
    {
        if (other.gameObject.tag == "RightWall")
        {
            rightCrush = false;
        }
        else if (other.gameObject.tag == "LeftWall")
        {
            leftCrush = false;
        }
        else if (other.gameObject.tag == "BottomWall")
        {
            bottomCrush = false;
        }
        else if (other.gameObject.tag == "TopWall")
        {
            topCrush = false;
        }
        else if (other.gameObject.tag == "Object" || other.gameObject.tag == "Corrupted") {
            // The side is taken from where the object is now, not from where it first touched.
            Vector2 pos = transform.InverseTransformPoint(other.transform.position);
            SetCrush(pos, false);
        }
    }


    public void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.tag == "RecycleBin")
        {
            // Removing the player stops any further contacts from registering after the win.
            GameManager.GetInstance().Win();
            Destroy(gameObject);
        }
    }

    //Sets crush flags from the side on which an object was hit;
    private void SetCrush(Vector2 loc, bool value)
    {
        //if loc is horizontal then +x == right, -x == left
        //if loc is vertical then +y == top, -y == bottom
        if (Mathf.Abs(loc.x) > Mathf.Abs(loc.y))
        {
            // The larger axis chooses the side: (3, -1) has |x| > |y| and x > 0, so rightCrush
            // changes.
            if (loc.x < 0)
            {
                leftCrush = value;
            }
            else
            {
                rightCrush = value;
            }
        }
        else if (Mathf.Abs(loc.x) < Mathf.Abs(loc.y))
        {
            // (0.5, -2) changes bottomCrush; an exact diagonal such as (1, 1) passes neither axis
            // test, so no flag changes.
            if (loc.y > 0)
            {
                topCrush = value;
            }
            else
            {
                bottomCrush = value;
            }
        }
    }
}
