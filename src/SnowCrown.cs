using UnityEngine;

/// <summary>
/// The crown over the leader. Setting a target shows it again after RoomMgr.Clear hid it.
/// </summary>
public class SnowCrown : MonoBehaviour
{
    //Height above the top of the ball
    public float height = 1.5f;
    GamePlayer _target;

    public GamePlayer target
    {
        get { return _target; }
        set
        {
            _target = value;
            gameObject.SetActive(_target != null);
            LateUpdate();
        }
    }

    void LateUpdate()
    {
        if (_target == null)
        {
            return;
        }
        transform.position = _target.transform.position + Vector3.up * (_target.snowball.GetSize() + height);
    }
}
