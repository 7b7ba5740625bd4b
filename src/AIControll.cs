using UnityEngine;

/// <summary>
/// Steers a bot through its GamePlayer: wanders in straight runs and short turns, turns toward the
/// arena centre at an edge or after hitting an obstacle, and uses the item it carries. Enabled only
/// for bots, through GamePlayer.isAI.
/// </summary>
public class AIControll : MonoBehaviour
{
    public GamePlayer gamePlayer;
    //直线时长
    public float lineTimeMin = 1f;
    public float lineTimeMax = 3f;
    //转弯时长
    public float turnTimeMin = 0.2f;
    public float turnTimeMax = 1f;

    float thinkTime;
    bool avoiding;

    public void Reset()
    {
        thinkTime = 0;
        avoiding = false;
    }

    void Update()
    {
        if (!RoomMgr.Instance.IsGameing || !gamePlayer.IsRun)
            return;

        if (gamePlayer.items.Count > 0)
        {
            gamePlayer.UseItem(gamePlayer.items[0]);
        }

        // At an edge, or bounced back by an obstacle or a ball: turn toward the centre until free,
        // then go straight at once.
        if (gamePlayer.IsEdging || !gamePlayer.IsRolling)
        {
            if (!avoiding)
            {
                avoiding = true;
                thinkTime = 0;
                TurnToCenter();
            }
            return;
        }
        avoiding = false;

        thinkTime -= Time.deltaTime;
        if (thinkTime > 0)
            return;

        if (gamePlayer.IsTurning)
        {
            gamePlayer.SetLine(RandomDir());
            thinkTime = Random.Range(lineTimeMin, lineTimeMax);
        }
        else
        {
            if (Random.Range(0, 2) == 0)
                gamePlayer.SetLeft(RandomDir());
            else
                gamePlayer.SetRight(RandomDir());
            thinkTime = Random.Range(turnTimeMin, turnTimeMax);
        }
    }

    void TurnToCenter()
    {
        var rect = RoomMgr.Instance.evnMgr.rect;
        var pos = gamePlayer.transform.position;
        var toCenter = new Vector2(rect.xMin + rect.width / 2 - pos.x, rect.yMin + rect.height / 2 - pos.z);
        var dir = gamePlayer.moveVector2;
        // A positive cross product puts the centre on the left of the heading.
        if (dir.x * toCenter.y - dir.y * toCenter.x > 0)
            gamePlayer.SetLeft(RandomDir());
        else
            gamePlayer.SetRight(RandomDir());
    }

    /// <summary>
    /// Used by GamePlayer only when it has no heading yet.
    /// </summary>
    Vector2 RandomDir()
    {
        return new Vector2(Random.Range(-1f, 1f), Random.Range(-1f, 1f));
    }
}
