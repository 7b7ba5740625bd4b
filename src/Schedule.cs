using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The item list is static, so each extra Schedule in a scene updates every item once more per
/// frame.
/// </summary>
public class Schedule: MonoBehaviour
{
    static List<ScheduleItemBase> list = new List<ScheduleItemBase>();

    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Items must not register or unregister inside Update; changing the list during foreach
        // throws.
        foreach (var item in list)
        {
            item.Update(Time.deltaTime);
        }
    }

    public static void Register(ScheduleItemBase item)
    {
        if (item == null) { return; }
        list.Add(item);
    }
    public static void UnRegister(ScheduleItemBase item)
    {
        if (item == null) { return; }
        list.Remove(item);
    }
}
