/*
 * Slides a UI road or block image along the edge of the grid as pipes turn, and turns roads into
 * blocks behind a falling-rock animation. Awake records the image's starting anchored position and
 * sprite name, which ResetPath, SetPath and setKamenCorutine use to restore or place it.
 * ConnectPath and DisconnectPath pick a direction from borderType and OutputPosition, and MovePath
 * shifts the image by a fixed pixel offset from wherever it sits. setKamen starts the animation on
 * a matching animated block, and a coroutine waits for that block's isAnimationFinished flag, set
 * in AnimationIsFinished, before swapping this road for a block tile.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class OutputScript : MonoBehaviour
{
    /// <summary>
    /// Filled in Awake and used to reach the pipe manager, shake, and sound instances.
    /// </summary>
    GlobalInstance _;
    public OutputType pathType; //jel put ili blokada
    public PositionScreen OutputPosition; //za jel desno ili lijevo
    public BorderType borderType;
    /// <summary>
    /// Grid coordinates matched against Pipe.x and Pipe.y to find the images of one tile; x also
    /// builds the sibling name "Road" + x that holds the arrow image.
    /// </summary>
    public int x;
    public int y;
    /// <summary>
    /// Captured once in Awake, so resets place the image at an absolute origin and moves made by
    /// MovePath do not pile up across resets.
    /// </summary>
    public Vector2 startPosition;
    public string startPathName;
    public bool HasAnimator;
    /// <summary>
    /// Set on the animated block by AnimationIsFinished, polled by another OutputScript's
    /// setKamenCorutine, and cleared there so the next rockfall waits again.
    /// </summary>
    public bool isAnimationFinished = false;

    void Awake()
    {
        _ = GlobalInstance.Instance();
        startPosition = gameObject.GetComponent<RectTransform>().anchoredPosition;
        startPathName = gameObject.GetComponent<Image>().sprite.name;
    }

    public void ConnectPath()
    {
        // Output roads slide inward, toward the opposite side: a Left road moves Right by 110, a
        // Top road moves Bottom by 120; Bottom output roads are not moved.
        if (borderType == BorderType.Output)
        {
            if (pathType == OutputType.Road)
            {
                switch (OutputPosition)
                {
                    case PositionScreen.Left:
                        MovePath(PositionScreen.Right);
                        break;
                    case PositionScreen.Right:
                        MovePath(PositionScreen.Left);
                        break;
                    case PositionScreen.Top:
                        MovePath(PositionScreen.Bottom);
                        break;

                    default:
                        break;
                }
            }
        }
        else if (borderType == BorderType.Input)
        {
            // Input roads move only when they sit at the bottom, shifting down 80, but the arrow
            // turns white for every Input border.
            if (pathType == OutputType.Road)
            {
                if (OutputPosition == PositionScreen.Bottom)
                {
                    MovePath(PositionScreen.Bottom);
                }
            }
            transform.parent.Find("Road" + x + "/ArrowImageObject/ArrowImage").GetComponent<Image>().sprite = Resources.Load<Sprite>("PointerArrows/white_arrow");
        }
    }


    /// <summary>
    /// Moves Output roads outward by the same offsets ConnectPath used inward, so a connect
    /// followed by a disconnect returns to the start point.
    /// </summary>
    public void DisconnectPath()
    {
        if (pathType == OutputType.Road)
        {
            switch (OutputPosition)
            {
                case PositionScreen.Left:
                    MovePath(PositionScreen.Left);
                    break;
                case PositionScreen.Right:
                    MovePath(PositionScreen.Right);
                    break;
                case PositionScreen.Top:
                    MovePath(PositionScreen.Top);
                    break;

                default:
                    break;
            }
        }
    }

    public void MovePath(PositionScreen moveTo)
    {
        // The offset is applied to the current position, so two calls move twice; only ResetPath
        // restores the absolute start.
        Vector2 position = gameObject.GetComponent<RectTransform>().anchoredPosition;
        // Output borders move 110 sideways or 120 vertically, e.g. (0,0) moved Right gives
        // (110,0); Input borders ignore Left and Right and move 80 vertically.
        if (borderType == BorderType.Output)
        {
            switch (moveTo)
            {
                case PositionScreen.Left:
                    gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(position.x - 110, position.y);
                    break;
                case PositionScreen.Right:
                    gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(position.x + 110, position.y);
                    break;
                case PositionScreen.Top:
                    gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(position.x, position.y + 120);
                    break;
                case PositionScreen.Bottom:
                    gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(position.x, position.y - 120);
                    break;

                default:
                    break;
            }
        }
        else if (borderType == BorderType.Input)
        {
            switch (moveTo)
            {
                case PositionScreen.Top:
                    gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(position.x, position.y + 80);
                    break;
                case PositionScreen.Bottom:
                    gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(position.x, position.y - 80);
                    break;

                default:
                    break;
            }
        }
    }

    public void ResetPath()
    {
        // Position is restored only for roads, so a tile already turned into a block stays where
        // setKamenCorutine put it.
        if (pathType == OutputType.Road)
        {
            gameObject.GetComponent<RectTransform>().anchoredPosition = startPosition;
        }
        if(borderType == BorderType.Input)
        {
            // Input borders go back to the red arrow, the counterpart of the white arrow set in
            // ConnectPath.
            transform.parent.Find("Road" + x + "/ArrowImageObject/ArrowImage").GetComponent<Image>().sprite = Resources.Load<Sprite>("PointerArrows/red_arrow");
        }
    }

    internal void setKamen()
    {
        var blocks = _.pipeManagerInstance.PlayArea.GetComponentsInChildren<OutputScript>();
        // Looks for the animated block image that shares this tile's x and y among every
        // OutputScript under the play area.
        var block = blocks.FirstOrDefault(a => a.x == x && a.y == y && a.pathType == OutputType.Block && a.HasAnimator == true);

        block.StartKamenAnimation();

        StartCoroutine(setKamenCorutine(block));


    }

    /// <summary>
    /// Polls once per frame until the block's animation reports it is done, then makes the change
    /// permanent.
    /// </summary>
    IEnumerator setKamenCorutine(OutputScript block)
    {
        while (!block.isAnimationFinished)
        {
            yield return null;
        }

        gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("tileblock");
        // From now on Pipe.SetInputAndOutput filters this object out as a road, so it is neither
        // reset nor rockfall-triggered again.
        pathType = OutputType.Block;

        if (OutputPosition == PositionScreen.Left)
        {
            // Placed relative to startPosition, not the current position: a left image starting at
            // (-300, 50) ends at (-240, 50), 60 toward the grid.
            gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(startPosition.x + 60, startPosition.y);
        }
        else if (OutputPosition == PositionScreen.Right)
        {
            gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(startPosition.x - 60, startPosition.y);
        }

        // The animated block is hidden again and its flag cleared so a later setKamen on it waits
        // for a fresh animation.
        block.GetComponent<Image>().enabled = false;
        block.isAnimationFinished = false;
    }


    /// <summary>
    /// Turns a block back into a road by reloading the sprite recorded in Awake from Resources,
    /// then ResetPath restores position and, for Input borders, the red arrow.
    /// </summary>
    public void SetPath()
    {
        pathType = OutputType.Road;
        gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>(startPathName);
        ResetPath();
    }


    public void StartKamenAnimation()
    {
        GetComponent<Image>().enabled = true;
        Animator kamenAnimator = GetComponent<Animator>();
        kamenAnimator.enabled = true;
        kamenAnimator.SetBool("StartAnimationRock", true);
    }

    /// <summary>
    /// Releases the waiting coroutine, stops the rock animation, and plays the shake, the
    /// "Rockfall" sound and a device vibration.
    /// </summary>
    public void AnimationIsFinished()
    {
        isAnimationFinished = true;

        Animator kamenAnimator = GetComponent<Animator>();
        kamenAnimator.SetBool("StartAnimationRock", false);
        kamenAnimator.enabled = false;
        _.shakeScriptInstance.ShakeGameObject();
        _.soundManagerInstance.PlaySoundEffect("Rockfall");

        Handheld.Vibrate();
    }
}
