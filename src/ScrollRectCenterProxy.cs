/*
 * Snaps a scroll view to the content child nearest centerTransform. During a drag, OnDrag sets
 * isDrag and reports the nearest index through onCenterItem whenever it changes. OnEndDrag then
 * computes targetPosition, which ScrollRectCenter eases the content toward once isDrag is cleared.
 * While the content is still away from the target, ScrollRectCenter calls back here each frame to
 * rescale and fade every child. SetUpdateItemCenter does the same centring from code.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


[RequireComponent(typeof(ScrollRectCenter))]
public class ScrollRectCenterProxy : MonoBehaviour, IEndDragHandler, IDragHandler
{
    public RectTransform centerTransform;
    public OnCenterItem onCenterItem;
    public delegate void OnCenterItem(int index);
    //Current Item size
    public float itemSize;
    public float itemSpacing;
    public float impactScaleRang = 2f;
    public float impactAlphaRang = 2f;
    public enum ImpactTYpe
    {
        Scale,
        Alpha,
        Both,
        None
    }

    public ImpactTYpe impactTYpe = ImpactTYpe.Both;

    /// <summary>
    /// Index of the child treated as centred; it starts at 0 and changes only when the nearest
    /// child changes or SetUpdateItemCenter picks one.
    /// </summary>
    private int indexCenter; 

    /// <summary>
    /// 是否拖拽中
    /// </summary>
    public bool isDrag;

    public float targetPosition;

    void Start()
    {
       scrollRect.movementType = ScrollRect.MovementType.Elastic;
       // Static, so every ScrollItem centres through whichever proxy started last.
       ScrollItem.scrollRectCenterProxy = this;
    }

    ScrollRect scrollRect
    {
        get
        {
            return GetComponent<ScrollRect>();
        }
    }

    LayoutGroup layoutGroup
    {
        get
        {
            return scrollRect.content.GetComponent<LayoutGroup>();
        }
    }

    /// <summary>
    /// The first IScrollRect component on this object, such as ScrollRectController.
    /// </summary>
    IScrollRect scrollRects
    {
        get
        {
            return scrollRect.GetComponent<IScrollRect>();
        }
    }

    public void InitComponent()
    {
        // Called from ScrollRectController.Start, linking centre changes here to the controller's
        // SelectIndex event.
        onCenterItem += scrollRects.OnCenter;
        StartCoroutine(RefreshScrollview());
    }


    protected IEnumerator RefreshScrollview()
    {
        // Waiting until the end of the frame lets the layout place the children before distances
        // are measured for the first styling.
        yield return new WaitForEndOfFrame();
        if (scrollRect.horizontal)
        {
            OnUpdatePositionHor();
        }
        else if (scrollRect.vertical)
        {
            OnUpdatePositionVer();
        }
    }
    public void OnUpdatePositionVer()
    {
        OnUpdateItem();
    }
    public void OnUpdatePositionHor()
    {
        OnUpdateItem();
    }

    private void OnUpdateItem()
    {
        for (int i = 0; i < scrollRect.content.childCount; i++)
        {
            UpdateItem(scrollRect.content.GetChild(i), indexCenter == i);
        }
    }

    private void UpdateItem(Transform item, bool _isCenter)
    {
        var distance = 0f;
        if (scrollRect.horizontal)
        {
            distance = Mathf.Abs(item.position.x - centerTransform.position.x);

        }
        else if (scrollRect.vertical)
        {
            distance = Mathf.Abs(item.position.y - centerTransform.position.y);
        }
        // Distance is capped at RatioAlphaRange, so alpha falls linearly from 1 at the centre to 0
        // at that range and beyond; with a range of 400, a child 100 units away gets alpha 0.75.
        var targetAlpha = Mathf.Clamp(distance, 0, RatioAlphaRange);

        if (impactTYpe == ImpactTYpe.Alpha)
        {
            GetCanvasGroup(item).alpha = 1 - targetAlpha / RatioAlphaRange;
        }
        else if (impactTYpe == ImpactTYpe.Scale)
        {
            // Scale depends only on being the centred index, not on distance: 1.2 for it and 1 for
            // every other child.
            if (_isCenter)
            {
                item.localScale = Vector3.one * 1.2f;
            }
            else
            {
                item.localScale = Vector3.one;
            }
        }
        else if (impactTYpe == ImpactTYpe.Both)
        {
            if (_isCenter)
            {
                item.localScale = Vector3.one * 1.2f;
            }
            else
            {
                item.localScale = Vector3.one;
            }
            GetCanvasGroup(item).alpha = 1 - targetAlpha / RatioAlphaRange;
        }

        else
        {
            item.localScale = Vector3.one;
            GetCanvasGroup(item).alpha = 1f;
        }
    }

    /// <summary>
    /// 获取CanvasGroup组件
    /// </summary>
    private CanvasGroup GetCanvasGroup(Transform trans)
    {
        //获取CanvasGroup透明组件
        CanvasGroup canvasGroup = trans.GetComponent<CanvasGroup>();
        //看是否获取到对象
        if (canvasGroup == null)
        {
            //如果没有则给其添加该组件属性
            canvasGroup = trans.gameObject.AddComponent<CanvasGroup>();
        }
        return canvasGroup;
    }

    /// <summary>
    /// 结束拖拽
    /// </summary>
   public void OnEndDrag(PointerEventData eventData)
   {
       // The centre is settled before the target is computed from it, and isDrag is cleared last
       // so ScrollRectCenter starts easing toward the new target.
       OnUpdateItemCenter();
       OnUpdateContentPosition();
       isDrag = false;
   }
   public void OnDrag(PointerEventData eventData)
   {
       OnUpdateItemCenter();
       isDrag = true;
   }
   private void OnUpdateContentPosition()
   {
       Vector3 centerPosition = scrollRect.content.GetChild(indexCenter).position;
       RectTransform rt = scrollRect.content.GetChild(indexCenter).GetComponent<RectTransform>();
       if (scrollRect.horizontal)
       {
           //调整水平滑动时每个itme之间的距离
           targetPosition = (indexCenter * -itemSize) - indexCenter * itemSpacing;
       }
       else if (scrollRect.vertical)
       {
           // The vertical target comes instead from the item's current world position, its height
           // below the pivot and the layout's top padding.
           targetPosition = scrollRect.content.position.y - centerPosition.y - (rt.sizeDelta.y * rt.pivot.y) - layoutGroup.padding.top;


       }
   }

   private int ResolveNearestItemIndex()
   {
       if (centerTransform == null)
       {
           Debug.LogError("centerTransform Can not NUll");
       }
       int centerIndex = 0;
       if (scrollRect.horizontal)
       {
           // Starts from child 0, so the content needs at least one child; the strict < keeps the
           // lower index on ties.
           float diff = Mathf.Abs(centerTransform.transform.position.x - scrollRect.content.GetChild(0).transform.position.x);

           for (int i = 0; i < scrollRect.content.childCount; i++)
           {
               var diffTemp = Mathf.Abs(centerTransform.transform.position.x - scrollRect.content.GetChild(i).transform.position.x);

               if (diffTemp < diff)
               {
                   centerIndex = i;
                   diff = diffTemp;
               }
           }
       }
       if (scrollRect.vertical)
       {
           float diff = Mathf.Abs(centerTransform.transform.position.y - scrollRect.content.GetChild(0).transform.position.y);

           for (int i = 0; i < scrollRect.content.childCount; i++)
           {
               var diffTemp = Mathf.Abs(centerTransform.transform.position.y - scrollRect.content.GetChild(i).transform.position.y);

               if (diffTemp < diff)
               {
                   centerIndex = i;
                   diff = diffTemp;
               }
           }
       }
       return centerIndex;
   }

    private float RatioAlphaRange
    {
        get
        {
            if (scrollRect.vertical)
            {
                // Content length along the scroll axis divided by the child count gives one slot,
                // times impactAlphaRang; a 2000-wide content with 5 children and impactAlphaRang 2
                // gives 800.
                return (scrollRect.content.GetComponent<RectTransform>().sizeDelta.y / scrollRect.content.childCount) * impactAlphaRang;
            }
            return (scrollRect.content.GetComponent<RectTransform>().sizeDelta.x / scrollRect.content.childCount) * impactAlphaRang;
        }
    }


    private void OnUpdateItemCenter()
    {
        // onCenterItem fires only when the nearest index actually changes, so dragging within one
        // item raises no events.
        if (indexCenter != ResolveNearestItemIndex())
        {
            indexCenter = ResolveNearestItemIndex();
            if (onCenterItem != null)
            {
                onCenterItem(indexCenter);
            }
        }
    }

    public void SetUpdateItemCenter(int index)
    {
        StartCoroutine(OnSetItemCenter(index));
    }

    IEnumerator OnSetItemCenter(int index)
    {
        // Indexes at or past the child count are ignored; SelectIdxBehind relies on this at the
        // end of the list.
        if (index >= scrollRect.content.childCount) { yield break; }
        yield return new WaitForEndOfFrame();
        // The target is recomputed even when the index is unchanged, so re-selecting the centred
        // item still snaps it back.
        if (indexCenter != index)
        {
            indexCenter = index;
            if (onCenterItem != null)
            {
                onCenterItem(indexCenter);
            }
        }
        OnUpdateContentPosition();
    }
}
