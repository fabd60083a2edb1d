/*
 * Grid navigation shared by the menu panels. A presenter hands over its button list and a column
 * count, and the pattern then tracks the focused index and moves it with directional input,
 * wrapping between rows. On submit it reports the chosen button. The list object is shared with
 * the presenter rather than copied, so both see additions and removals. HandleSelection keeps
 * selectedButton, currentFocusedIndex and the highlight visuals in step. When the owner is a
 * SettingUIBase, the pattern also scrolls its ScrollRect to keep the focused button in view.
 * AttachViews must run first, because AddButton and RemoveButton do nothing until a presenter is
 * set.
 */
using System;
using System.Collections.Generic;
using VelvaBex.RunTime;
using UnityEngine;
using UnityEngine.UI;

public abstract class FocusableUIPannelPattern<T> where T : IFocusableUI, IView
{
    protected List<T> selectButtons = new List<T>();
    /// <summary>
    /// -1 means nothing is focused; OnFocus and navigation turn it into 0 before use.
    /// </summary>
    protected int currentFocusedIndex = -1;
    protected int rowCount = 1;
    protected int colCount = 1;
    protected IPresenter presenter;
    protected ScrollRect scrollRect;
    protected T selectedButton;
    public T SelectedButton => selectedButton;

    public int CurrentFocusedIndex => currentFocusedIndex;
    protected bool hasFocus;
    public bool HasFocus => hasFocus;

    public virtual void AttachViews(IPresenter owner, List<T> buttons, IModel model, int cols = 1)
    {
        presenter = owner;
        selectButtons = buttons;
        if (owner is SettingUIBase settingUI)
            this.scrollRect = settingUI.ScrollRect;
        foreach (var button in buttons)
            AddView(owner, button);

        colCount = cols;
        // Ceiling division: 5 buttons in 2 columns give (5 + 1) / 2 = 3 rows, the last holding one
        // button. cols must be at least 1.
        rowCount = (buttons.Count + cols - 1) / cols;
        
        owner.AddModel(model);

        // Indexes the first button, so an empty list throws here.
        HandleSelection(selectButtons[0]);
    }

    public virtual void AddButton(List<T> buttons)
    {
        if (presenter == null) return;
        foreach (var button in buttons)
        {
            selectButtons.Add(button);
            AddView(presenter, button);
        }
        rowCount = (selectButtons.Count + colCount - 1) / colCount;
        // A -1 index becomes 0 once buttons exist.
        currentFocusedIndex = Mathf.Clamp(currentFocusedIndex, 0, selectButtons.Count - 1);
        UI.UpdateFocusVisuals(selectButtons, currentFocusedIndex);
    }

    public virtual void RemoveButton(List<T> buttons)
    {
        if (presenter == null) return;
        foreach (var button in buttons)
        {
            if (selectButtons.Contains(button))
            {
                selectButtons.Remove(button);
                RemoveView(presenter, button);
            }
        }
        rowCount = (selectButtons.Count + colCount - 1) / colCount;
        if (selectButtons.Count > 0)
            currentFocusedIndex = Mathf.Clamp(currentFocusedIndex, 0, selectButtons.Count - 1);
        else
            currentFocusedIndex = -1;
        // With the list emptied the index is -1, but visuals are refreshed with index 0.
        UI.UpdateFocusVisuals(selectButtons, Mathf.Max(0, currentFocusedIndex));
    }

    protected virtual void AddView(IPresenter owner, T view)
    {
        owner.AddView(view);
    }

    protected virtual void RemoveView(IPresenter owner, T view)
    {
        owner.RemoveView(view);
    }

    public void OnFocus()
    {
        hasFocus = true;
        // Focus lands on the first button when any exist and nothing was focused.
        if (currentFocusedIndex < 0 && selectButtons.Count > 0)
            currentFocusedIndex = 0;
        UI.UpdateFocusVisuals(selectButtons, currentFocusedIndex);
    }

    public virtual void OnHandleNavigate(Vector2 direction)
    {
        if (selectButtons.Count == 0) return;
        if (currentFocusedIndex < 0) currentFocusedIndex = 0;

        int oldIndex = currentFocusedIndex;

        // Number of buttons in row r: with 5 buttons in 2 columns, rows 0 and 1 hold 2 and row 2
        // holds 1.
        int RowWidth(int r)
        {
            int remain = selectButtons.Count - r * colCount;
            if (remain <= 0) return 0;
            return Mathf.Min(colCount, remain);
        }

        // Walks rows from start in steps of step, wrapping at both ends, and returns the first row
        // that has buttons. (start + rowCount) % rowCount turns -1 into the last row. If no row
        // has buttons, start is returned wrapped.
        int NextValidRow(int start, int step)
        {
            int check = start;
            for (int i = 0; i < rowCount; i++)
            {
                int wrapped = (check + rowCount) % rowCount;
                if (RowWidth(wrapped) > 0) return wrapped;
                check += step;
            }
            return (start + rowCount) % rowCount;
        }

        // Row and column come from the flat index: index 3 in two columns is row 1, column 1.
        int row = Mathf.Clamp(currentFocusedIndex / colCount, 0, rowCount - 1);
        int col = currentFocusedIndex % colCount;

        // Horizontal input is checked first, so a diagonal stick moves sideways only. When a
        // slider is selected, both horizontal branches are skipped and focus stays put, leaving
        // left/right to the subclasses that change the slider value.
        if (direction.x > 0.5f && selectedButton is not SelectableSliderUI)
        {
            int currentRowWidth = RowWidth(row);
            if (col < currentRowWidth - 1)
            {
                col++;
            } 
            else if (selectedButton is SelectableUI selectableUI && selectableUI.canInWithArrow)
            {
                selectableUI.PerformClick();
            }
        }
        else if (direction.x < -0.5f && selectedButton is not SelectableSliderUI)
        {
            // 비강제 좌이동 모드: 좌측 끝에서 더 이상 이동하지 않음
            if (col > 0)
            {
                col--;
            }
            else if (presenter is SettingUIBase settingUI)
            {
                settingUI.TriggerCancel();
                UI.LoseAllFocus(selectButtons);
            }
        }
        else if (direction.y < -0.5f)
        {
            // Down goes to the next row, wrapping from the last to the first. The column is
            // clamped to the new row's width, so from index 3 with 5 buttons in 2 columns, down
            // lands on index 4.
            int nextRow = NextValidRow(row + 1, 1);
            int nextRowWidth = RowWidth(nextRow);
            col = Mathf.Min(col, Mathf.Max(0, nextRowWidth - 1));
            row = nextRow;
        }
        else if (direction.y > 0.5f)
        {
            // Up wraps from the first row to the last in the same way.
            int prevRow = NextValidRow(row - 1, -1);
            int prevRowWidth = RowWidth(prevRow);
            col = Mathf.Min(col, Mathf.Max(0, prevRowWidth - 1));
            row = prevRow;
        }
        
        int newIndex = row * colCount + col;
        // A computed index past the list snaps to the last button of that row, or to the last
        // button overall.
        if (newIndex >= selectButtons.Count)
        {
            int rowWidth = RowWidth(row);
            if (rowWidth > 0)
            {
                newIndex = row * colCount + (rowWidth - 1);
            }
            else
            {
                newIndex = Mathf.Clamp(selectButtons.Count - 1, 0, int.MaxValue);
            }
        }
        
        currentFocusedIndex = newIndex;
        
        // Selection and scrolling run only when the index actually changed, so pushing against an
        // edge does nothing more.
        if (oldIndex != currentFocusedIndex)
        {
            HandleSelection(selectButtons[currentFocusedIndex]);
            
            if (scrollRect != null)
            {
                // Scrolling is skipped when the newly focused button is the last one in the list.
                if (selectButtons[currentFocusedIndex] is MonoBehaviour mono &&
                    currentFocusedIndex != selectButtons.Count - 1)
                {
                    RectTransform buttonRect = mono.GetComponent<RectTransform>();
                    if (buttonRect != null && !IsFullyVisible(buttonRect))
                        ScrollToButton(buttonRect);
                }
            }
        }
    }

    public void OnHandleSubmit(Action<T> executeAction)
    {
        if (!hasFocus)
            return;
        // Submit is ignored without focus or with an index out of range, such as -1 after
        // OnReleaseFocusNonVisualUpdate.
        if (currentFocusedIndex < 0 || currentFocusedIndex >= selectButtons.Count)
            return;
        // The submitted button is reselected first, so selectedButton matches it before the action
        // runs.
        HandleSelection(selectButtons[currentFocusedIndex]);
        executeAction.Invoke(selectButtons[currentFocusedIndex]);
    }

    public void OnReleaseFocus()
    {
        hasFocus = false;
        // Resets to the first button and repaints, unlike OnReleaseFocusNonVisualUpdate, which
        // sets -1 and leaves visuals untouched.
        currentFocusedIndex = 0;
        UI.UpdateFocusVisuals(selectButtons, currentFocusedIndex);
    }

    public void OnReleaseFocusNonVisualUpdate()
    {
        hasFocus = false;
        currentFocusedIndex = -1;
    }

    public virtual void HandleSelection(T button)
    {
        if (selectedButton != null)
            selectedButton.Selected(false);

        selectedButton = button;
        // The index comes from the list, so a button not in selectButtons gives -1.
        currentFocusedIndex = selectButtons.IndexOf(button);
        selectedButton.Selected(true);
        UI.UpdateFocusVisuals(selectButtons, currentFocusedIndex);
    }

    public int GetCurrentRowIndex()
    {
        // Integer division truncates toward zero, so index -1 reports row 0 and index 5 in two
        // columns reports row 2.
        return (currentFocusedIndex / colCount);
    }

    #region 스크롤 관련

    private bool IsFullyVisible(RectTransform buttonRect)
    {
        // Without a scroll view everything counts as visible, so no scroll is attempted.
        if (scrollRect == null || scrollRect.viewport == null)
            return true;

        Vector3[] corners = new Vector3[4];
        buttonRect.GetWorldCorners(corners);
        RectTransform vp = scrollRect.viewport;
        Rect vpRect = vp.rect;

        // Visible only if all four world corners, converted to viewport-local space, fall inside
        // the viewport rect.
        foreach (Vector3 worldCorner in corners)
        {
            Vector3 localPt = vp.InverseTransformPoint(worldCorner);
            if (!vpRect.Contains(localPt))
                return false;
        }

        return true;
    }

    private void ScrollToButton(RectTransform buttonRect)
    {
        if (scrollRect == null || scrollRect.content == null || scrollRect.viewport == null)
            return;

        // Forces the layout to settle so the positions read below are current.
        Canvas.ForceUpdateCanvases();

        RectTransform content = scrollRect.content;
        RectTransform viewport = scrollRect.viewport;

        Vector2 buttonLocalInViewport =
            viewport.InverseTransformPoint(buttonRect.position);

        Vector2 contentTopInViewport =
            viewport.InverseTransformPoint(content.position);

        float contentHeight = content.rect.height;
        float viewportHeight = viewport.rect.height;

        // Nothing to scroll when the content fits; this also keeps the divisor below positive.
        if (contentHeight <= viewportHeight)
            return;

        // The button's offset below the content's position, as a fraction of the scrollable range.
        // Example: content 1000 high, viewport 400 and a button 300 below give 300 / 600 = 0.5.
        float contentAmount = (contentTopInViewport.y - buttonLocalInViewport.y) /
                              (contentHeight - viewportHeight);

        float normalized = Mathf.Clamp01(contentAmount);
        // ScrollRect's verticalNormalizedPosition is 1 at the top, so the fraction is inverted.
        float targetNormalized = 1f - normalized;

        if (presenter is SettingUIBase settingUIBase)
        {
            // Settings panels scroll smoothly; other owners jump straight to the position.
            settingUIBase.SmoothScrollTo(targetNormalized);
        }
        else
            scrollRect.verticalNormalizedPosition = targetNormalized;
    }

    #endregion
}
