/*
 * Moves a UI ball along a list of waypoints by a fixed step each physics tick, then asks the
 * shared controller to check for eliminations once the path is used up. After SetEliminate, it
 * shrinks every tick and destroys itself. SetPrefab must run first, because it stores the
 * controller that moving, shrinking and the sprite lookup all use.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Ball : MonoBehaviour
{
    private MainControllor _MCScript;

    private bool _moving;
    private List<Vector2> _path;

    private bool _eliminate;


    void FixedUpdate()
    {
        if (_moving)
        {
            if (_path.Count > 0)
            {
                transform.localPosition = Vector2.MoveTowards(transform.localPosition, _path[0], _MCScript.MoveSpeed);
                // Exact equality is reliable here because MoveTowards returns the target itself
                // once it is within one step.
                if (transform.localPosition.x == _path[0].x && transform.localPosition.y == _path[0].y)
                {
                    _path.RemoveAt(0);
                }
            }
            else
            {
                // Path used up: stop moving and hand control back so the controller can evaluate
                // the final position.
                _moving = false;
                _MCScript.CheckEliminate();
            }
        }

        if (_eliminate)
        {
            GetComponent<RectTransform>().sizeDelta -= _MCScript.EliminateSpeed;
            // Width is checked against 20 each tick after shrinking, so the ball disappears before
            // it reaches zero size.
            if (GetComponent<RectTransform>().sizeDelta.x < 20f)
            {
                Destroy(gameObject);
            }
        }
    }

    public int BallIndex { get; private set; }

    public bool IsMoving => _moving;

    public void SetPrefab(int ballIndex, MainControllor MCSript)
    {
        BallIndex = ballIndex;
        _MCScript = MCSript;
        // BallIndex is 1-based: index 1 uses sprite 0.
        GetComponent<Image>().sprite = _MCScript.BallSprite[BallIndex - 1];
    }

    public void SetMove(List<Vector2> path)
    {
        // A stored speed setting of 2 skips the animation, placing the ball on the last waypoint
        // and checking at once.
        if (PlayerPrefs.GetInt(MainControllor.MOVESPEED) == 2)
        {
            transform.localPosition = path[path.Count - 1];
            _MCScript.CheckEliminate();
        }
        else
        {
            _moving = true;
            _path = path;
        }

    }

    public void SetEliminate()
    {
        _eliminate = true;
    }
}
