/*
 * Handles the ball for one GamePlayer: it spins the ball every frame and, every second frame,
 * grows its size toward the player's scoreScale, then places the ball, the rider and the shadow
 * from that size. Its trigger callbacks pass ball, role and obstacle contacts on to the
 * GamePlayer, which decides what happens.
 */
using UnityEngine;

public class Snowball : MonoBehaviour
{
    public GamePlayer gamePlayer;
    public SnowballPeople snowballPlayer;
    public SnowballTrail snowballTrail;

    public float MAX_SIZE = 5;

    public Transform shadow;

    public ParticleSystem movingEffect;
    private float rollSpeed;

    /// <summary>
    /// 当前大小
    /// </summary>
    private float size;
    /// <summary>
    /// 初试滚动速度
    /// </summary>
    public float rollSpeedInit;
    /// <summary>
    /// 初试大小
    /// </summary>
    public float sizeInit;

    public float GetSize()
    {
        return size;
    }

    public void AddSize(float add)
    {
        size += add;
    }
    

    public void Reset()
    {
        shadow.gameObject.SetActive(false);

        rollSpeed = rollSpeedInit;
        size = sizeInit;

        snowballTrail.trailRenderer.Clear();
        // Trails of lower ids get a higher sorting order, so id 1 (order -1) draws over id 3
        // (order -3).
        snowballTrail.trailRenderer.sortingOrder = -(int)gamePlayer.id;

        movingEffect.gameObject.SetActive(false);
    }

    public void OnDie()
    {
        shadow.gameObject.SetActive(false);
        movingEffect.gameObject.SetActive(false);
    }

    float nextUpdate = 0;
    void Update()
    {
        if (gamePlayer.moveVector2 == Vector2.zero)
        {
            movingEffect.gameObject.SetActive(false);

            rollSpeed = 0;
        }
        else
        {
            if (!movingEffect.gameObject.activeSelf)
            {
                movingEffect.gameObject.SetActive(true);
            }
        }

        // The spin rate falls as the ball grows, through the rollSpeed set below, and it is zero
        // while the player has no heading.
        transform.Rotate(Vector3.left * rollSpeed * -Time.deltaTime);
        // The counter is set to 2 at the end, so the work below runs every second frame; it starts
        // at 0, so the first frame runs it.
        nextUpdate--;
        if(nextUpdate>0)
        return;

        if (!shadow.gameObject.activeSelf)
        {
            shadow.gameObject.SetActive(true);
        }



        // Grows by 0.01 per run toward scoreScale: going from size 1 to score 100 (scoreScale 1.5)
        // takes 50 runs, about 100 frames.
        if (size < gamePlayer.scoreScale)
        {
            size += 0.01f;
        }

        if (size < MAX_SIZE)
        {
            shadow.localScale = Vector3.one * 1.7f * size;
            shadow.position = Vector3.zero;

            // Lifts the ball's parent by size / 1.5 and moves the rider back to -2 - size / 1.5;
            // at size 3 that gives height 2 and z -4.
            transform.parent.localPosition = new Vector3(transform.parent.localPosition.x, size / 1.5f, transform.parent.localPosition.z);
            snowballPlayer.transform.localPosition = new Vector3(snowballPlayer.transform.localPosition.x, snowballPlayer.transform.localPosition.y, -2 + (-size / 1.5f));
            transform.localScale = Vector3.one * size;
        }
        else
        {
            size = MAX_SIZE;
        }
        
        shadow.position = new Vector3(transform.position.x, 0.2f, transform.position.z);

        // Moves the shadow under the player's parent so that it no longer follows the ball's spin.
        if (shadow.parent != gamePlayer.transform.parent)
        {
            shadow.SetParent(gamePlayer.transform.parent);
        }

        rollSpeed = gamePlayer.speedEffectAdd * rollSpeedInit / (size);

        ParticleSystem.ShapeModule sh = movingEffect.shape;
        
        sh.radius = size;

        nextUpdate = 2;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("SnowBall"))
        {
            gamePlayer.OnCollisionBallEvent(other);
        }
        else if (other.CompareTag("Role"))
        {
            gamePlayer.OnCollisionRoleEvent(other);
        }
        //  碰到障碍
        else if (other.CompareTag("Impediment"))
        {
            gamePlayer.canMove = false;
            gamePlayer.BoundsOut();
        }
    }

    void OnTriggerStay(Collider other)
    {
        if (other.CompareTag("SnowBall"))
        {
            gamePlayer.OnCollisionBallEvent(other);
        }
        else if (other.CompareTag("Role"))
        {
            gamePlayer.OnCollisionRoleEvent(other);
        }
        // 碰到障碍物
        if (other.CompareTag("Impediment"))
        {
            gamePlayer.canMove = false;
            gamePlayer.BoundsOut();
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Impediment"))
        {
            // Leaving an obstacle lets the player move again, while the knockback flag is left to
            // the BoundsOut tween.
            gamePlayer.canMove = true;
        }
    }
}
