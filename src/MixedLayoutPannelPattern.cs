using UnityEngine;

/// <summary>
/// Navigation for a list whose block from a start index is laid out two per row; every other index
/// is a single full-width row.
/// </summary>
public class MixedLayoutPannelPattern : SelectableUIPannelPattern
{
    // 2열 배치가 시작되는 인덱스와 개수를 설정합니다.
    private int _twoColStartIndex = -1;
    /// <summary>
    /// With the start index left at -1 the two-column checks never match, so navigation stays
    /// purely linear until SetTwoColumnLayout is called.
    /// </summary>
    private int _twoColItemCount;

    /// <param name="startIndex">2열이 시작되는 selectButtons의 인덱스</param>
    /// <param name="itemCount">2열로 묶일 아이템의 개수 (Slot 1, 2 => 2)</param>
    public void SetTwoColumnLayout(int startIndex, int itemCount)
    {
        // The item count is assumed even, since rows are stepped by two; an odd count leaves the
        // last item without a right-hand partner.
        _twoColStartIndex = startIndex;
        _twoColItemCount = itemCount;
    }

    public override void OnHandleNavigate(Vector2 direction)
    {
        if (selectButtons.Count == 0) return;

        // The previous index is kept so a move that lands on the same index can fall through to
        // slider adjustment instead of reselecting.
        int prevIndex = currentFocusedIndex;
        int nextIndex = currentFocusedIndex;

        // 상하 이동 (Y축)
        if (direction.y > 0.5f) // 위로
        {
            // 현재 2열 영역 내부인 경우
            if (currentFocusedIndex >= _twoColStartIndex && currentFocusedIndex < _twoColStartIndex + _twoColItemCount)
            {
                // 현재 위치가 2열의 첫 번째 줄(우선은 2개씩 가정)이라면 → 2열 위(마지막 블록)로
                if (currentFocusedIndex < _twoColStartIndex + 2)
                {
                    // From either cell of the first two-column row, Up goes to the single item
                    // just above the block.
                    nextIndex = _twoColStartIndex - 1; // 바로 위 csHandlerScaleSlider
                }
                else
                {
                    // Example: with the block starting at 10, index 13 moves up to 11, staying in
                    // the same column.
                    nextIndex -= 2; // 한 줄 위로 이동
                }
            }
            else if (currentFocusedIndex == _twoColStartIndex + _twoColItemCount)
            {
                // From the item just below the block, Up lands on the left cell of the last row,
                // e.g. start 10 and count 4 gives index 12.
                nextIndex = _twoColStartIndex + _twoColItemCount - 2; // 마지막 블록의 윗줄
            }
            else
            {
                nextIndex--; // 일반적인 상하 이동
            }
        }
        else if (direction.y < -0.5f) // 아래로
        {
            // 현재 2열 영역 내부인 경우
            if (currentFocusedIndex >= _twoColStartIndex && currentFocusedIndex < _twoColStartIndex + _twoColItemCount)
            {
                // 2열의 마지막 줄이라면 → 2열 바로 아래(25번 버튼)로
                if (currentFocusedIndex >= _twoColStartIndex + _twoColItemCount - 2)
                {
                    // Both cells of the last row exit down to the same item right after the block.
                    nextIndex = _twoColStartIndex + _twoColItemCount;
                }
                else
                {
                    nextIndex += 2; // 한 줄 아래로 이동
                }
            }
            else if (currentFocusedIndex == _twoColStartIndex - 1)
            {
                // Entering the block from above always lands on its left cell.
                nextIndex = _twoColStartIndex; // csHandlerScaleSlider -> csHandlerButton
            }
            else
            {
                nextIndex++; // 일반적인 상하 이동
            }
        }
        // 좌우 이동 (X축)
        else if (Mathf.Abs(direction.x) > 0.5f)
        {
            // 2열 영역 내부에서는 좌우 이동 (SelectableSliderUI 슬라이더 제외)
            if (currentFocusedIndex >= _twoColStartIndex && currentFocusedIndex < _twoColStartIndex + _twoColItemCount)
            {
                // Parity is measured from the block start, so an even offset is the left column
                // and only it may move right.
                bool isEvenIndex = (currentFocusedIndex - _twoColStartIndex) % 2 == 0;

                if (direction.x > 0.5f && isEvenIndex)       // 오른쪽 이동 (짝수 인덱스인 경우만)
                    nextIndex++;
                else if (direction.x < -0.5f && !isEvenIndex) // 왼쪽 이동 (홀수 인덱스인 경우만)
                    nextIndex--;
            }
            // 슬라이더는 좌우 이동으로 값을 조절하므로 예외 처리
            else if (direction.x < -0.5f && selectedButton is not SelectableSliderUI) // UI 닫기
            {
                // Left on a non-slider outside the block closes the settings screen through the
                // presenter instead of moving focus.
                if (presenter is SettingUIBase settingUI)
                {
                    settingUI.TriggerCancel();
                    return;
                }
            }
        }

        // 인덱스 범위 제한 (Clamping)
        nextIndex = Mathf.Clamp(nextIndex, 0, selectButtons.Count - 1);

        // 인덱스 변경 시 처리
        if (prevIndex != nextIndex)
        {
            currentFocusedIndex = nextIndex;
            HandleSelection(selectButtons[currentFocusedIndex]);
        }
        else
        {
            // 인덱스가 변하지 않았으나 슬라이더인 경우 값 변경 처리
            if (selectButtons[currentFocusedIndex] is SelectableSliderUI slider && Mathf.Abs(direction.x) > 0.5f)
            {
                // A horizontal press that did not change focus nudges the slider by 0.1 per press;
                // the slider's own range bounds the result.
                if (direction.x > 0.5f)
                    slider.slider.value += 0.1f;
                else if (direction.x < -0.5f)
                    slider.slider.value -= 0.1f;
            }
        }
    }
}
