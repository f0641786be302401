/*
 * Turns a grid button into a clickable cell that reports its sibling index to the controller as
 * the clicked position. The button can show one of three sprites: a plain line or a red or blue
 * cursor.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClickButton : MonoBehaviour
{
    public MainControllor MCScript;

    // 0 = Hyline 1 = RedCursor 2 = BlueCursor
    public Sprite Hyline;
    public Sprite CursorRed;
    public Sprite CursorBlue; 

    private void Start()
    {
        GetComponent<Button>().onClick.AddListener(ClickSelf);
    }

    private void ClickSelf()
    {
        // The sibling index in the parent is used as the cell's position number, so child order
        // must match the board layout.
        MCScript.ClickPos(transform.GetSiblingIndex());
    }

    public Vector2 LocalPos
    {
        get
        {
            return transform.localPosition;
        }
    }

    // 0 = Hyline  1 = RedCursor  2 = BlueCursor
    public void SetCursor(int num = 0)
    {
        // Any value other than 1 or 2, including the default 0, falls through to the plain line
        // sprite.
        switch (num)
        {
            default:
                GetComponent<Image>().sprite = Hyline;
                break;
            case 1:
                GetComponent<Image>().sprite = CursorRed;
                break;
            case 2:
                GetComponent<Image>().sprite = CursorBlue;
                break;
        }
    }

}
