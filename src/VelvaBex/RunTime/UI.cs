using System.Collections.Generic;

namespace VelvaBex.RunTime
{
    /// <summary>
    /// Focus helpers for lists of focusable UI elements.
    /// </summary>
    public static class UI
    {
        public static void LoseAllFocus<T>(List<T> uis) where T : IFocusableUI
        {
            foreach (var ui in uis)
            {
                ui.LoseFocus();
            }
        }

        /// <summary>
        /// The element at focusedIndex gains focus and every other one loses it; an index out of
        /// range leaves none focused.
        /// </summary>
        public static void UpdateFocusVisuals<T>(List<T> uis, int focusedIndex) where T : IFocusableUI
        {
            for (int i = 0; i < uis.Count; i++)
            {
                if (i == focusedIndex)
                {
                    uis[i].GainFocus();
                }
                else
                {
                    uis[i].LoseFocus();
                }
            }
        }
    }
}
