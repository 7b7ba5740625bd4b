using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The item list is static, so each extra Schedule in a scene updates every item once more per
/// frame. It holds the items weakly, so an item its owner drops is freed, and its finalizer,
/// which runs on another thread, unregisters it under the lock.
/// </summary>
public class Schedule: MonoBehaviour
{
    static List<WeakReference<ScheduleItemBase>> list = new List<WeakReference<ScheduleItemBase>>();

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Items must not register or unregister inside Update; changing the list during foreach
        // throws.
        lock (list)
        {
            foreach (var item in list)
            {
                if (item.TryGetTarget(out var target)) target.Update(Time.deltaTime);
            }
        }
    }

    public static void Register(ScheduleItemBase item)
    {
        if (item == null) { return; }
        lock (list) list.Add(new WeakReference<ScheduleItemBase>(item));
    }
    public static void UnRegister(ScheduleItemBase item)
    {
        if (item == null) { return; }
        // A freed item's reference is already empty when its finalizer calls this.
        lock (list) list.RemoveAll(w => !w.TryGetTarget(out var target) || target == item);
    }
}
