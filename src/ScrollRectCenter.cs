/*
 * A ScrollRect that glides its content to the proxy's targetPosition. LateUpdate does nothing once
 * the content is within 1 unit of the target on its scroll axis. Otherwise it has the proxy
 * restyle the items and, unless a drag is in progress, moves the content with SmoothDamp.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRectCenterProxy))]
public class ScrollRectCenter : ScrollRect
{
    Vector3 currentVelocity = Vector3.zero;
    protected override void Awake()
    {
        // Starting at zero matches the horizontal targets computed in ScrollRectCenterProxy, which
        // place item 0 at position 0.
        base.content.localPosition = Vector3.zero;
    }
    public  ScrollRectCenterProxy  scrollRectCenterProxy
    {
        get
        {
            // Looked up on every access; RequireComponent keeps the component present.
            return GetComponent<ScrollRectCenterProxy>();
        }
    }

    private void Update()
    {
        for (int i = 0; i < content.transform.childCount; i++)
        {
            // Scene-view lines from the centre marker to each item, for seeing which one is
            // nearest.
            Debug.DrawLine(scrollRectCenterProxy.centerTransform.position, content.transform.GetChild(i).position, Color.green);
        }
    }


    protected override void LateUpdate()
    {
        if (!content)
        {
            return;
        }
        if (vertical)
        {
            if (Mathf.Abs(content.localPosition.y - scrollRectCenterProxy.targetPosition) > 1)
            {
                OnUpdatePositionVer();
            }
            else
            {
                return;
            }
        }
        else if (horizontal)
        {
            if (Mathf.Abs(content.localPosition.x - scrollRectCenterProxy.targetPosition) > 1)
            {
                OnUpdatePositionHor();
            }
            else
            {
                return;
            }
        }
        if (!scrollRectCenterProxy.isDrag)
        {
            if (vertical)
            {
                Vector3 des = new Vector3(content.localPosition.x,
                                          scrollRectCenterProxy.targetPosition,
                                          content.localPosition.z);
                // A 0.05 s smooth time on unscaled time keeps the glide short and keeps it running
                // even when Time.timeScale is 0.
                content.localPosition = Vector3.SmoothDamp(content.localPosition, des, ref currentVelocity, 0.05f, Mathf.Infinity, Time.unscaledDeltaTime);
            }
            else if (horizontal)
            {
                Vector3 des = new Vector3(scrollRectCenterProxy.targetPosition,
                                          content.localPosition.y,
                                          content.localPosition.z);
                content.localPosition = Vector3.SmoothDamp(content.localPosition, des, ref currentVelocity, 0.05f, Mathf.Infinity, Time.unscaledDeltaTime);
            }
        }
    }


    void OnUpdatePositionHor()
    {
        scrollRectCenterProxy.OnUpdatePositionHor();
    }

    void OnUpdatePositionVer()
    {
        scrollRectCenterProxy.OnUpdatePositionVer();
    }
}
