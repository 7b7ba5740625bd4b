/*
 * One entry in the actor list, whose sibling index doubles as the actor id passed to DataModel. It
 * listens to SelectIndex to show its selection frame and redraws its locked look on every
 * centring, so an unlock shows once the list re-centres. Touching an unselected entry asks the
 * shared proxy to centre it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollItem : MonoBehaviour
{

    public ScrollRectController scrollRectController;
    int _idx;
    public bool selected;

    GameObject selectFrame;
    RawImage bg;
    RawImage icon;
    GameObject btn_lock;
    public static ScrollRectCenterProxy scrollRectCenterProxy;

    void Start()
    {
        _idx = transform.GetSiblingIndex();
        // Children named bg, select, icon and lock must exist under the entry.
        bg = transform.Find("bg").GetComponent<RawImage>();
        selectFrame = transform.Find("select").gameObject;
        icon = transform.Find("icon").GetComponent<RawImage>();
        btn_lock = transform.Find("lock").gameObject;

        scrollRectController.SelectIndex += OnCenter;

        _UpdateView();
    }

    void OnDestroy()
    {
        // Unsubscribing keeps the controller's event from calling into a destroyed entry.
        scrollRectController.SelectIndex -= OnCenter;
    }

    private void _UpdateView()
    {
        if (DataModel.Instance.isCarUnlock(_idx))
        {
            icon.material = null; bg.material = null;
            btn_lock.SetActive(false);
        }
        else
        {
            icon.material = PageStart.StaticGrayShader; bg.material = PageStart.StaticGrayShader;
            btn_lock.SetActive(true);
        }
        selectFrame.SetActive(selected);
    }

    public void OnCenter(int idx)
    {
        selected = idx == _idx;
        _UpdateView();
    }

    public void OnTouch()
    {
        if (selected) {/*already selected*/}
        else
        {
            scrollRectCenterProxy.SetUpdateItemCenter(_idx);
        }
    }

    public void UnLockEffect()
    {
    }
}
