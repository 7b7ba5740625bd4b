/*
 * Shows one skin for a player's character and, while a game runs, draws the player's name above it
 * with IMGUI: four copies offset by outLineSize in the outline colour, then a centred copy in the
 * colour for the local player or for others.
 */
using UnityEngine;
using UnityEngine.UI;

public class SnowballPeople : MonoBehaviour
{
    public CanvasScaler canvasScaler;

    public GamePlayer gamePlayer;
    /// <summary>
    /// 皮肤编号
    /// </summary>
    public uint skinId;
    /// <summary>
    /// 皮肤列表
    /// </summary>
    public GameObject[] skinList;

    /// <summary>
    /// 玩家角色名位置
    /// </summary>
    public Transform namePos;
    public Font font;
    /// <summary>
    /// 字体大小
    /// </summary>
    public int fontSize;
    /// <summary>
    /// 自己的颜色
    /// </summary>
    public Color colorMe;
    /// <summary>
    /// 他人的颜色
    /// </summary>
    public Color colorOther;
    /// <summary>
    /// 描边颜色
    /// </summary>
    public Color coloroutLine;
    /// <summary>
    /// 描边粗细
    /// </summary>
    public float outLineSize;

    public Animator animator;

    void Start()
    {
        skinList[skinId].gameObject.SetActive(true);
        // Scales the font to the screen width: size 30 with a 720 reference on a 1080-wide screen
        // gives 45.
        fontSize = (int)(fontSize * Screen.width / canvasScaler.referenceResolution.x);
    }

    /// <summary>
    /// 设置皮肤
    /// </summary>
    /// <param name="skin"></param>
    public void SetSkin(uint skin)
    {
        // Hides the current skin before showing the new one; skin must be a valid index into
        // skinList.
        skinList[skinId].gameObject.SetActive(false);
        skinId = skin;
        skinList[skinId].gameObject.SetActive(true);
    }

    void OnGUI()
    {
        if (!RoomMgr.Instance.IsGameing)
        {
            return;
        }

        if (RoomMgr.Instance.isGameOver)
        {
            return;
        }

        Vector2 screenPos = Camera.main.WorldToScreenPoint(namePos.position);
        // Screen points have their origin at the bottom left while IMGUI uses the top left, so y
        // is flipped.
        screenPos = new Vector2(screenPos.x, Screen.height - screenPos.y);

        Vector2 textVector = GUI.skin.label.CalcSize(new GUIContent(gamePlayer.roleName));



        if (gamePlayer.isME)
        {
            GUI.color = Color.green;
        }
        else
        {
            GUI.color = Color.red;

        }
        GUI.color = Color.yellow;

        // Centres the label horizontally on the name anchor and sets its bottom edge on it.
        Rect textRect = new Rect(screenPos.x - textVector.x / 2.0f,
                                 screenPos.y - textVector.y,
                                 textVector.x,
                                 textVector.y);


        MakeStroke(textRect);
    }

    /// <summary>
    /// GUILabel描边
    /// </summary>
    /// <param name="position"></param>
    private void MakeStroke(Rect position)
    {
        string text = gamePlayer.roleName;
        GUI.skin.label.font = font;
        GUI.skin.label.fontSize = fontSize;

        //上
        position.y -= outLineSize;
        GUI.color = coloroutLine;
        GUI.Label(position, text);

        //下
        position.y += outLineSize * 2;
        GUI.Label(position, text);

        // Returns y to the start, so the left and right copies, and the centre one after them,
        // share the original row.
        position.y -= outLineSize;
        //左
        position.x -= outLineSize;
        GUI.Label(position, text);

        //右
        position.x += outLineSize * 2;
        GUI.Label(position, text);
        position.x -= outLineSize;

        if(gamePlayer.isME)
        {
            GUI.color = colorMe;
        }else
        {
            GUI.color = colorOther;
        }

        //中
        GUI.Label(position, text);
    }
}
