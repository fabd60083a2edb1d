/*
 * A UI Toolkit element that fills its space with a scroll view and adds one white label for each
 * log entry it is handed.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class BTLogView : VisualElement
{
    public new class UxmlFactory : UxmlFactory<BTLogView, UxmlTraits> { }

    private ScrollView _scrollView;

    public BTLogView()
    {
        _scrollView = new ScrollView();

        _scrollView.style.flexGrow = 1;
        Add(_scrollView);
    }

    internal void UpdateSelection(BTLogEntry _logEntry)
    {
        Label label = new Label(_logEntry.ToString());

        label.style.color = Color.white;
        // Inserting at index 0 puts the newest entry at the top of the list.
        _scrollView.contentContainer.Insert(0, label);
    }
}
