using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The arena: its x/z bounds, and birth points kept apart from each other within one match.
/// </summary>
public class EvnMgr : MonoBehaviour
{
    /// <summary>
    /// x is world x and y is world z.
    /// </summary>
    public Rect rect;
    //出生点最小间距
    public float birthPointSpace = 8;

    List<Vector2> birthPoints = new List<Vector2>();

    /// <summary>
    /// A random point in rect at least birthPointSpace from every point handed out since Clear.
    /// After a number of failed tries the last candidate is taken anyway.
    /// </summary>
    public Vector2 RandomBirthPoint()
    {
        Vector2 p = Vector2.zero;
        for (int tries = 0; tries < 50; tries++)
        {
            p = new Vector2(Random.Range(rect.xMin, rect.xMax), Random.Range(rect.yMin, rect.yMax));
            if (IsApart(p))
            {
                break;
            }
        }
        birthPoints.Add(p);
        return p;
    }

    bool IsApart(Vector2 p)
    {
        foreach (var b in birthPoints)
        {
            if (Vector2.Distance(b, p) < birthPointSpace)
            {
                return false;
            }
        }
        return true;
    }

    public void Clear()
    {
        birthPoints.Clear();
    }
}
