using UnityEngine;

/// <summary>
/// A pickup: left where a ball died or spawned on an item point. The first ball to touch it eats it
/// and may take an item; then it waits for RoomMgr to take it back.
/// </summary>
public class DieEffect : MonoBehaviour
{
    bool needBack;
    public bool NeedBack { get { return needBack; } }

    void OnEnable()
    {
        needBack = false;
    }

    public void SetPos(Vector3 pos)
    {
        transform.position = pos;
    }

    public void SetSize(float size)
    {
        transform.localScale = Vector3.one * size;
    }

    void OnTriggerEnter(Collider other)
    {
        if (needBack || !other.CompareTag("SnowBall"))
        {
            return;
        }
        var player = other.GetComponent<Snowball>().gamePlayer;
        player.EatSnowMan();
        // 0 speed, 1 shield
        player.EatItem(Random.Range(0, 2));
        needBack = true;
    }
}
