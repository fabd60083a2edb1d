/*
 * A TwoPaneSplitView subclass that can be created from UXML.
 */
using UnityEngine.UIElements;

public class BTSplitView : TwoPaneSplitView
{
    public new class UxmlFactory : UxmlFactory<BTSplitView, TwoPaneSplitView.UxmlTraits> { }
}
