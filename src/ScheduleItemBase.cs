/*
 * Instances register with Schedule when constructed and unregister when finalized.
 */
using UnityEngine;


public class ScheduleItemBase
{
    public ScheduleItemBase()
    {
        Schedule.Register(this);
    }

    ~ScheduleItemBase()
    {
        Schedule.UnRegister(this);
    }

    public virtual void Update(float dt)
    {

    }
}
