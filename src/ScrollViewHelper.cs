/*
 * Adds paged horizontal scrolling and fading edge borders to a ScrollRect. Start finds the
 * ScrollRect, sets its start position, subscribes UpdateBorders to scroll changes and counts the
 * items. ScrollRight and ScrollLeft shift a normalized target by itemsPerScroll/totalItems,
 * clamped to 0..1. MoveScroll keeps one coroutine running that eases the view toward that target.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ScrollViewHelper : MonoBehaviour
{
    public ScrollRect scrollRect;

    public Image topBorder;
    public Image bottomBorder;

    public Vector2 scrollViewStartPos = new Vector2(0, 1);

    public int totalItems = 0;

    public int itemsPerScroll = 3;

    public bool contentIsChild = true;

    private float scrollTarget;

    private Coroutine moveScrollCoroutine;

    private Color transparentColor;

    void Start()
    {
        transparentColor = Color.white;
        transparentColor.a = 0;
        if (scrollRect == null)
        {
            scrollRect = GetComponent<ScrollRect>();
        }
        scrollRect.normalizedPosition = scrollViewStartPos;

        scrollRect.onValueChanged.AddListener(UpdateBorders);


        if (contentIsChild)
        {
            // With contentIsChild, the children of content's first child are counted, for example
            // a grid inside content; otherwise the direct children of content are counted.
            totalItems = scrollRect.content.GetChild(0).childCount;
        }
        else {
            totalItems = scrollRect.content.childCount;
        }

        // The target starts at the current horizontal position, so the first page step is relative
        // to where the view begins.
        scrollTarget = scrollRect.horizontalNormalizedPosition;
    }

    void UpdateBorders(Vector2 position)
    {
        // Example: content height 1000, cell 100. At normalized y 1 (top), the top fade is
        // (1000-1000+100)/100 = 1, fully transparent. At y 0.9 it is 0, white. At the bottom, y 0
        // gives transparent, and y 0.1 or higher gives white.
        Vector2 availableSpace = Vector2.Scale(scrollRect.content.sizeDelta, position);
        Vector2 cellSize = scrollRect.content.GetComponentInChildren<GridLayoutGroup>().cellSize;
        if (topBorder)
        {
            float fade = (availableSpace.y - scrollRect.content.sizeDelta.y + cellSize.y) / cellSize.y;
            topBorder.color = Color.Lerp(Color.white, transparentColor, fade);
        }

        if (bottomBorder)
        {
            bottomBorder.color = Color.Lerp(transparentColor, Color.white,
                availableSpace.y / cellSize.y);
        }
    }

    public void ScrollRight()
    {
        // With 12 items and 3 per step, the target moves by 0.25. A totalItems of 0 gives
        // infinity, which the clamp turns into 1; ScrollLeft's clamp turns it into 0.
        scrollTarget += (float)itemsPerScroll / (float)totalItems;
        if (scrollTarget > 1)
        {
            scrollTarget = 1;
        }

        MoveScroll();
    }

    public void ScrollLeft()
    {
        scrollTarget -= (float)itemsPerScroll / (float)totalItems;
        if (scrollTarget < 0)
        {
            scrollTarget = 0;
        }
        MoveScroll();
    }

    private void MoveScroll()
    {
        // Any running animation is stopped first, so repeated clicks never leave two coroutines
        // competing; the new one eases from the current position.
        if (moveScrollCoroutine != null)
        {
            StopCoroutine(moveScrollCoroutine);
        }
        moveScrollCoroutine = StartCoroutine(MoveScrollCoroutine());

    }

    private IEnumerator MoveScrollCoroutine()
    {
        float distance = float.PositiveInfinity;

        while (scrollRect.horizontalNormalizedPosition != scrollTarget && distance > 0.01f)
        {
            // Each frame covers half the remaining distance. From 0 to 0.5, the view moves 0.25,
            // then 0.375, and so on, stopping after six frames within 0.01 of the target, close to
            // it but not exactly on it.
            scrollRect.horizontalNormalizedPosition = Mathf.Lerp(scrollRect.horizontalNormalizedPosition, scrollTarget, 0.5f);
            distance = Mathf.Abs(scrollTarget - scrollRect.horizontalNormalizedPosition);
            yield return 0;
        }
    }
}
