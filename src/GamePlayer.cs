/*
 * Drives one snowball player in the arena. Input from the local player or from AI sets a heading
 * and a turn state. Each frame, Update turns the heading, clamps the next position to the arena
 * rectangle and adds the distance travelled to score. Score sets the ball's target size through
 * scoreScale, which Snowball reads, and it decides fights between balls, while touching another
 * player's role kills that player outright. Speed, shield, spawn protection and emotes are
 * switched on by items or respawn and switched off later through Invoke, so the CancelInvoke calls
 * in Reset and StartRun clear timers left from an earlier life. Hitting an edge or an obstacle
 * starts a one-second DOTween knockback, and movement is suspended while it runs.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class GamePlayer : MonoBehaviour
{
    public int color;   //颜色
    public SpriteRenderer spriteFootCircle; //脚下的阴影

    /// <summary>
    /// Score margin for ball fights: with the default 1.0, scores 12 against 10 let the 12 win,
    /// while 10.5 against 10 bounce off each other as from an obstacle.
    /// </summary>
    public float SAME_BALL_SIZE_OFFSET = 1.0f;          //相同大小算谁赢
    public float ItemEffectTime = 5.0f;

    /// <summary>
    /// 足部阴影大小
    /// </summary>
    public float spriteFootCircleSizeMax = 2.0f;

    //移动速度
    public float moveSpeed = 8;
    //每秒转弯角度
    public float angleSpeedMax = 5;
    public float angleSpeedMin = 2.5f;
    [Range(0.001f, 0.005f)]
    public float angleSpeedDownUint = 0.003f;

    /// <summary>
    /// Current turn step in degrees per frame; it starts at angleSpeedMax on spawn and on reset and
    /// falls as score grows.
    /// </summary>
    public float angleSpeed = 3;
    //遇到障碍停止移动
    public bool canMove = true;

    public uint killedNum = 0;         //击杀数
    //雪人ID
    public uint id;
    public string roleName;     //角色名
    public SnowballPeople snowballPeople;   //角色
    public Snowball snowball;       //雪球
    public SnowballTrail snowballTrail;     //拖尾

    public List<int> items = new List<int>();   //当前携带物品

    public GameObject speedEffect;      //速度特效
    public GameObject coverEffect;      //护盾特效
    public GameObject coverBrokenEffect;//护盾被破坏特效

    public AIControll aiControll;       //人工智能

    private bool run = true;                //开启移动

    public bool isME;                       //是否是本机玩家
    public bool isDead;                     //是否死亡
    public GameObject eatSnowEffect;        //吃雪特效

    public float speedEffectAdd = 1.0f;     //速度增加

    public int rankIdx = 0;
    //转向
    private int turnDir = 0;
    private bool isEdge;


    private bool _isAI;
    public bool isAI
    {
        get
        {
            return _isAI;
        }
        set
        {
            // Setting this also enables or disables the AI component, so aiControll must be
            // assigned before it is set.
            _isAI = value;
            if (_isAI)
            {
                aiControll.enabled = true;
            }
            else
            {
                aiControll.enabled = false;
            }
        }
    }

    public float score;                 //分数
    public Vector2 moveVector2 = Vector2.zero;
    private Vector3 moveVector3 = Vector3.zero;
    public bool IsRun
    {
        get
        {
            return run;
        }
    }

    public bool IsRolling
    {
        get
        {
            return canMove;
        }
    }

    public bool IsTurning
    {
        get { return turnDir != 0; }
    }

    public bool IsEdging
    {
        get
        {
            return isEdge;
        }
    }


    /// <summary>
    /// Size multiplier that Snowball grows toward: score 0 gives 1, score 200 gives 2 and score 500
    /// gives 3.5.
    /// </summary>
    public float scoreScale
    {
        get
        {
            return 1.0f + score / 200.0f;
        }
    }

    /// <summary>
    /// Multiplies movement speed; Reset and StartRun set it to 1.
    /// </summary>
    private float speedOffset;
    /// <summary>
    /// Hits the shield can still absorb; StartCoverEffect sets it to 1, and Die spends it instead
    /// of killing.
    /// </summary>
    private int lifeEx;

    public GameObject[] emojList;

    // Update is called once per frame
    void Update()
    {
        if (!run || isDead)
            return;
        if (!RoomMgr.Instance.IsGameing)
            return;


        // While a knockback tween runs, canMove is forced off every frame so that Update does not
        // fight the tween for the position.
        if (isOutControl)
        {
            canMove = false;
        }

        // Counts spawn or shield-break protection down; IsProtected is true while this is above
        // zero.
        if(protectedTime>0)
        {
            protectedTime -= Time.deltaTime;
        }


        //如果方向不为0
        if (moveVector3 != Vector3.zero)
        {
            //如果左转
            if (turnDir < 0)
            {
                // The sum of the unit heading and a copy rotated by angleSpeed, once normalised,
                // is their bisector, so the heading turns by half of angleSpeed each frame, for
                // example 1.5 degrees at angleSpeed 3, with no scaling by frame time.
                moveVector3 = (moveVector3 + Quaternion.AngleAxis(-angleSpeed, Vector3.up) * moveVector3).normalized;
            }
            //如果右转
            else if (turnDir > 0)
            {
                moveVector3 = (moveVector3 + Quaternion.AngleAxis(angleSpeed, Vector3.up) * moveVector3).normalized;
            }


            moveVector2.x = moveVector3.x;
            moveVector2.y = moveVector3.z;
            // Displacement for this frame: at moveSpeed 8, a 0.02 s frame and the 1.5 speed boost,
            // its length is 8 * 0.02 * 1.5 = 0.24.
            Vector3 newPos = moveVector3 * moveSpeed * Time.deltaTime * speedOffset * speedEffectAdd;
            Vector3 lastPos = (newPos + transform.position);
            
            //边界碰撞修正
            if (lastPos.x < RoomMgr.Instance.evnMgr.rect.xMin)
            {
                // The position is clamped to the arena rectangle; its y bounds are tested against
                // world z below because play lies on the x-z plane.
                lastPos.x = RoomMgr.Instance.evnMgr.rect.xMin;

                isEdge = true;

                
           
                BoundsOut();
            }
            else if (lastPos.x > RoomMgr.Instance.evnMgr.rect.xMax)
            {
                lastPos.x = RoomMgr.Instance.evnMgr.rect.xMax;

                isEdge = true;
                BoundsOut();

            }
            else
            {
                isEdge = false;
            }

         
            // The z test only sets isEdge, so an x-edge hit set just above is kept.
            if (lastPos.z< RoomMgr.Instance.evnMgr.rect.yMin)
            {
                lastPos.z = RoomMgr.Instance.evnMgr.rect.yMin;
                isEdge = true;
                BoundsOut();

            }
            else if (lastPos.z > RoomMgr.Instance.evnMgr.rect.yMax)
            {
                lastPos.z = RoomMgr.Instance.evnMgr.rect.yMax;

                isEdge = true;
                BoundsOut();

            }


            // Rotation, position and score change only when movement is not blocked; the clamped
            // lastPos is applied, and score grows by the length of the step, so it tracks the
            // distance travelled.
            if (canMove&&!isOutControl)
            {
                transform.rotation = Quaternion.LookRotation(moveVector3);
                transform.position = lastPos;

                score += Vector3.Distance(newPos,Vector3.zero);
            }

            // Turning slows as score grows: at score 1000, 5 - 1000 * 0.002 = 3. It is clamped at
            // angleSpeedMin, and once there the update stops.
            if(angleSpeed>angleSpeedMin)
            angleSpeed = Mathf.Max(angleSpeedMin, angleSpeedMax - score * 0.002f);
        }


    }

    /// <summary>
    /// True while a BoundsOut knockback tween runs; further BoundsOut calls do nothing until the
    /// tween completes.
    /// </summary>
    bool isOutControl = false;
    /// <summary>
    /// 只重置不在线的玩家
    /// </summary>
    public void Reset()
    {
        // Stops pending Invoke timers, such as effect hides and emotes, so that none of them fires
        // after the player is reused.
        CancelInvoke();
        isDead = false;
        turnDir = 0;
        isAI = false;
        run = false;
        // The object is deactivated and run is cleared, so Update stays idle until StartRun.
        gameObject.SetActive(false);
        score = 0;
        speedEffect.SetActive(false);
        coverEffect.SetActive(false);
        coverBrokenEffect.SetActive(false);
        snowball.Reset();
        speedOffset = 1;

        speedEffectAdd = 1.0f;

        lifeEx = 0;
        protectedTime = 0;

        CancelInvoke();
        killedNum = 0;
        canMove = true;

        HideEmoj();

        items.Clear();

        isEdge = false;

        angleSpeed = angleSpeedMax;

        isOutControl = false;

        // Jumps any running DOTween on the transform, such as a knockback, to its end.
        transform.DOComplete();
    }

    void HideSpeedEffect()
    {
        speedEffect.SetActive(false);
        speedEffectAdd = 1.0f;
    }

    public void StartSpeedEffect()
    {
        // Calling this again while the boost is active restarts the ItemEffectTime countdown
        // instead of queuing a second hide.
        CancelInvoke("HideSpeedEffect");
        speedEffect.SetActive(true);
        speedEffectAdd =  1.5f;
        Invoke("HideSpeedEffect", ItemEffectTime);
    }

    void ShowCoverHitBrokenEffect()
    {
        CancelInvoke("HideCoverHitBrokenEffect");
        coverBrokenEffect.SetActive(true);
        Invoke("HideCoverHitBrokenEffect", 2);
    }

    void HideCoverHitBrokenEffect()
    {
        coverBrokenEffect.SetActive(false);
    }

    void HideCoverEffect()
    {
        lifeEx--;
        coverEffect.SetActive(false);
    }

    /// <summary>
    /// The shield lasts ItemEffectTime seconds or one absorbed hit, whichever comes first;
    /// HideCoverEffect ends it.
    /// </summary>
    public void StartCoverEffect()
    {
        CancelInvoke("HideCoverEffect");
        coverEffect.SetActive(true);
        lifeEx = 1;
        Invoke("HideCoverEffect", ItemEffectTime);
    }

    public void StartReliveEffect(float timeLen)
    {
        // Used on spawn: the shield visual and the speed boost are both scheduled to end after
        // timeLen, while the protection itself comes from protectedTime set by the caller.
        coverEffect.SetActive(true);
        Invoke("HideCoverEffect", timeLen);
        Invoke("HideSpeedEffect", timeLen);
    }

    /// <summary>
    /// 设置移动方向
    /// </summary>
    /// <param name="vector2"></param>
    public void SetDir(Vector2 vector2)
    {
        moveVector2 = vector2;
        // The 2D input maps x to world x and y to world z, and it is normalised so that speed does
        // not depend on its length; a zero input leaves a zero heading, and Update then does not
        // move.
        moveVector3 = Vector3.right * vector2.x + Vector3.forward * vector2.y;
        moveVector3.Normalize();
    }

    //左转
    public void SetLeft(Vector2 vector2)
    {
        //如移动方向为0
        if (moveVector2 == Vector2.zero)
        {
            // The given vector is used only when there is no heading yet; otherwise only the turn
            // state changes, and Update rotates the existing heading.
            SetDir(vector2);
        }
        turnDir = -1;
    }

    //右转
    public void SetRight(Vector2 vector2)
    {
        if (moveVector2 == Vector2.zero)
        {
            SetDir(vector2);
        }
        turnDir = 1;
    }

    //直线
    public void SetLine(Vector2 vector2)
    {
        if (moveVector2 == Vector2.zero)
        {
            SetDir(vector2);
        }
        turnDir = 0;
    }

    /// <summary>
    /// 开始运动
    /// </summary>
    /// <param name="pos"></param>
    /// <param name="dir"></param>
    /// <param name="_name"></param>
    /// <param name="_skin"></param>
    public void StartRun(Vector2 pos, Vector2 dir, string _name = "", int _skin = -1)
    {
        // The 2D spawn point maps onto the ground plane at y 0.
        transform.position = new Vector3(pos.x, 0, pos.y);
        SetDir(dir);

        gameObject.SetActive(true);

        if (!string.IsNullOrEmpty(_name))
        {
            roleName = _name;
        }

        if (_skin >= 0)
        {
            snowballPeople.SetSkin((uint)_skin);
        }
        aiControll.Reset();
        isDead = false;
        run = true;
        turnDir = 0;
        score = 0;
        speedOffset = 1;
        speedEffectAdd = 1.0f;
        lifeEx = 0;
        snowball.Reset();

        // Clears timers left from the previous life before the spawn effects below are scheduled.
        CancelInvoke();
        // Two seconds of spawn protection with a 1.5 speed boost; StartReliveEffect schedules both
        // visuals and the boost to end at the same moment.
        protectedTime = 2;
        speedEffectAdd = 1.5f;
        StartReliveEffect(protectedTime);

        HideEatSnowMan();

        canMove = true;
        // color indexes RoomMgr.Instance.playerColors, so it must lie within that array.
        spriteFootCircle.color = RoomMgr.Instance.playerColors[color];
        HideEmoj();
        items.Clear();

        isEdge = false;

        angleSpeed = angleSpeedMax;
        transform.DOComplete();
    }

    /// <summary>
    /// 死亡
    /// </summary>
    /// <param name="from"></param>
    public void Die(GamePlayer from)
    {
        // Protection blocks only kills that have a killer; a call with a null from skips this
        // check and gives no kill credit below.
        if (IsProtected && from != null)
            return;

        // An active shield absorbs the hit: the player survives with one second of protection, and
        // the break effect shows for two seconds.
        if (lifeEx > 0)
        {
            protectedTime = 1f;
            lifeEx--;
            HideCoverEffect();
            ShowCoverHitBrokenEffect();
            return;
        }
      

        if (from != null)
        {
            from.killedNum++;
            from.ShowEmoj();

            // Laugh and vibration play on this device only when the local player is the killer or
            // the victim.
            if (from.isME)
            {
                AudioMgr.Instance.PlayLaugh();
                VibrateHelper.Vibrate(20);
            }
            else if (isME)
            {
                AudioMgr.Instance.PlayLaugh();
                VibrateHelper.Vibrate(20);
            }
        }

        snowball.OnDie();

        isDead = true;

        items.Clear();
        HideCoverEffect();
        HideSpeedEffect();

        HideCoverHitBrokenEffect();

        // Deactivating the object stops Update and further trigger callbacks until StartRun.
        gameObject.SetActive(false);

        run = false;

        transform.DOComplete();

        RoomMgr.Instance.AddBallDieEffect(transform.position);
    }

    /// <summary>
    /// Called from Snowball when this ball touches another ball; other must carry a Snowball
    /// component.
    /// </summary>
    public void OnCollisionBallEvent(Collider other)
    {
        if (IsProtected)
            return;

        GamePlayer gamePlayer = other.GetComponent<Snowball>().gamePlayer;
        if (gamePlayer.IsProtected)
        {
            return;
        }

        // The higher score wins only by more than SAME_BALL_SIZE_OFFSET; within that margin this
        // player bounces back as from an obstacle.
        if (score > gamePlayer.score + SAME_BALL_SIZE_OFFSET)
        {
            gamePlayer.Die(this);
        }
        else if (score + SAME_BALL_SIZE_OFFSET < gamePlayer.score)
        {
            Die(gamePlayer);
        }
        //障碍
        else
        {
            canMove = false;
            BoundsOut();
        }
    }

    public void OnCollisionRoleEvent(Collider other)
    {
        if (IsProtected)
            return;
        // Touching another player's role kills that player whatever the scores are; protection on
        // either side and contact with its own role are ignored.
        GamePlayer gamePlayer = other.GetComponent<SnowballPeople>().gamePlayer;
        if (gamePlayer.IsProtected)
            return;
        if (gamePlayer == this)
            return;

        gamePlayer.Die(this);
    }

    public void SetNumberFirst()
    {
        RoomMgr.Instance.crown.target = this;
    }

    public bool CanEatItem(int id = -1)
    {
        // Only one item can be carried at a time, and the id does not affect the result.
        if (items.Count > 0)
            return false;

        return true;
    }

    /// <summary>
    /// 吃道具
    /// </summary>
    /// <param name="id"></param>
    public void EatItem(int id)
    {
        if (!CanEatItem(id)) return;
        items.Add(id);

        if (isME)
        {
            AudioMgr.Instance.PlayEatItem();
        }
    }

    public void UseItem(int id)
    {
        // Removes the first matching item and applies it: id 0 starts the speed boost and any
        // other id the shield; an id that is not carried does nothing.
        if (items.Count == 0)
        { return; }

        for (int i = 0; i < items.Count; i++)
        {
            if (items[i] == id)
            {
                items.RemoveAt(i);
                //速度
                if (id == 0)
                {
                    StartSpeedEffect();
                }
                //护盾
                else
                {
                    StartCoverEffect();
                }

                if (isME)
                {
                    AudioMgr.Instance.PlayUseItem();
                }

                break;
            }
        }
    }

    public void EatSnowMan()
    {
        // Each snowman adds 20 to score, which through scoreScale raises the target ball size by
        // 0.1; the effect is scaled to match that size.
        score += 20;
        eatSnowEffect.gameObject.SetActive(true);
        eatSnowEffect.transform.localScale = Vector3.one * scoreScale;
        Invoke("HideEatSnowMan", 1);

        if (isME)
        {
            AudioMgr.Instance.PlayEatSnowMan();
        }
    }

    void HideEatSnowMan()
    {
        eatSnowEffect.gameObject.SetActive(false);
    }

    /// <summary>
    /// Seconds of immunity left; set to 2 on spawn and to 1 after a shield breaks, and counted down
    /// in Update.
    /// </summary>
    float protectedTime = 0;
    public bool IsProtected
    {
        get
        {
            return protectedTime > 0;
        }
    }

    /// <summary>
    /// 显示表情
    /// </summary>
    public void ShowEmoj()
    {
        CancelInvoke("HideEmoj");
        // Random.Range with int bounds excludes the upper bound, so any entry can show; emojList
        // must not be empty.
        int idx = Random.Range(0, emojList.Length);
        emojList[idx].SetActive(true);

        Invoke("HideEmoj", 3);
    }

    //  非正常消除表情
    void HideEmoj()
    {
        foreach (GameObject e in emojList)
        {
            e.SetActive(false);
        }
    }

    public void BoundsOut()
    {
        if (isOutControl)
            return;
        isOutControl = true;

        // Pushes the player 2 units back against its heading over one second with an easing that
        // slows at the end; canMove and isOutControl are restored only when the tween completes.
        Vector3 posV3 = -moveVector3 * 2;
        Vector3 movePos = posV3 + transform.position;


            transform.DOMove(movePos, 1f).SetEase(Ease.OutQuart).onComplete = () => 
            {
                canMove = true;
                isOutControl = false;
            };
        
        if(isME)
        {
            VibrateHelper.Vibrate(10);
            AudioMgr.Instance.PlayDuang();
        }
    }
}
