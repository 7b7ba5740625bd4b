/*
 * Relays the proxy's centre changes: OnCenter stores the index for centerIdx and raises
 * SelectIndex, while Start calls the proxy's InitComponent to hook this up.
 */
using UnityEngine;

[RequireComponent(typeof(ScrollRectCenter))]
[RequireComponent(typeof(ScrollRectCenterProxy))]
public class ScrollRectController : MonoBehaviour,IScrollRect
{
    int index;

    public int centerIdx
    {
        get
        { return index; }
    }


    public System.Action<int> SelectIndex;
    public void OnCenter(int index)
    {

        this.index = index;
        if (SelectIndex != null)
        {
            SelectIndex(index);
        }
    }

    void Start()
    {
        var scrollCenterProxy = GetComponent<ScrollRectCenterProxy>();
        scrollCenterProxy.InitComponent();
    }
}
