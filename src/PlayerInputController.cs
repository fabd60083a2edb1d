/*
 * Turns events from the GameManager's input manager into the player's movement axes, button flags
 * and KeyType actions raised through OnInputAction. OnEnable subscribes the private handlers, and
 * OnDisable removes the same set. Every handler checks isInputable, and the axis handlers also
 * check MaintainLastInput, which replays the stored lastInputX and lastInputY instead of live
 * input. SetMaintainInput blocks live input and can inject a direction. ClearLastInputState zeroes
 * everything and stops maintaining. The class also converts the mouse position to world space and
 * drives gamepad rumble through a realtime coroutine.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using System;

public class PlayerInputController : MonoBehaviour
{
    /// <summary>
    /// Every handler that raises an action invokes this directly, without a null check, so a
    /// listener must be attached before any input arrives.
    /// </summary>
    public Action<KeyType> OnInputAction;

    /// <summary>
    /// Only SetMaintainInput sets this, and ClearLastInputState resets it. While it is true, the
    /// axis handlers overwrite fresh values with the stored ones.
    /// </summary>
    public bool MaintainLastInput { get; private set; } = false;

    private bool isInputable = true;

    private InputDeviceType previousDevice = InputDeviceType.MouseKeyboard;

    // 마지막으로 받은 keyboard 입력값 저장
    private float lastInputX = 0f;
    private float lastInputY = 0f;
    private bool lastJumpPressed = false;

    public float InputX { get; private set; }
    public float InputY { get; private set; }

    // Right Stick 방향 값
    public Vector2 RightStickDirection { get; private set; }

    /// <summary>
    /// True while the right stick is outside the 0.1 magnitude dead zone. HandleGamePadRightStick
    /// updates it.
    /// </summary>
    public bool IsRightStickPressed { get; private set; } = false;

    public bool JumpPressed { get; private set; } = false;
    public bool SkillPressed { get; private set; } = false;
    public bool LeftTriggerPressed { get; private set; } = false;

    private void OnEnable()
    {
        // Subscribing happens only if the manager exists when the component is enabled. If the
        // manager appears later, nothing is wired until the next OnEnable.
        if (Singleton<GameManager>.Instance != null && Singleton<GameManager>.Instance.InputManager != null)
        {
            var input = Singleton<GameManager>.Instance.InputManager;
            input.OnMovementHorizontal += HandleKeyboardMoveX;
            input.OnMoveMentVertical += HandleMoveMentVertical;
            input.OnJumpPerformed += HandleJumpPerformed;
            input.OnJumpCanceled += HandleJumpCanceled;
            input.OnAttackPerformed += HandleAttackPerformed;
            input.OnStrongAttackPerformed += HandleStrongAttackPerformed;
            input.OnThrowPerformed += HandleThrowPerformed;
            input.OnDashPerformed += HandleDashPerformed;
            input.OnInteractivePerformed += HandleInteractivePerformed;
            input.OnShurikenMovePerformed += HandleShurikenMovePerformed;
            input.OnMultipleThrowPerformed += HandleMultipleThrowPerformed;
            // The generic shuriken-cancel event and the gamepad one share this handler, and both
            // raise ShurikenClear.
            input.OnShurikenCancelPerformed += HandleGamPadShurikenCanceled;

            input.OnGamePadLeftStick += HandleGamePadLeftStick;
            input.OnGamePadRightStick += HandleGamePadRightStick;
            input.OnGamePadThrowNShurikenMoveStarted += HandleGamePadThrowNShurikenMoveStarted;
            input.OnGamePadThrowNShurikenMoveCanceled += HandleGamePadThrowNShurikenMoveCanceled;
            input.OnGamePadShurikenCanceled += HandleGamPadShurikenCanceled;
        }
    }

    private void OnDisable()
    {
        // This must remove exactly the handlers added in OnEnable. Any delegate left attached
        // keeps the manager calling into this component after it is disabled.
        if (Singleton<GameManager>.Instance != null && Singleton<GameManager>.Instance.InputManager != null)
        {
            var input = Singleton<GameManager>.Instance.InputManager;
            input.OnMovementHorizontal -= HandleKeyboardMoveX;
            input.OnMoveMentVertical -= HandleMoveMentVertical;
            input.OnJumpPerformed -= HandleJumpPerformed;
            input.OnJumpCanceled -= HandleJumpCanceled;
            input.OnAttackPerformed -= HandleAttackPerformed;
            input.OnStrongAttackPerformed -= HandleStrongAttackPerformed;
            input.OnThrowPerformed -= HandleThrowPerformed;
            input.OnDashPerformed -= HandleDashPerformed;
            input.OnInteractivePerformed -= HandleInteractivePerformed;
            input.OnShurikenMovePerformed -= HandleShurikenMovePerformed;
            input.OnShurikenCancelPerformed -= HandleGamPadShurikenCanceled;
            input.OnMultipleThrowPerformed -= HandleMultipleThrowPerformed;

            input.OnGamePadLeftStick -= HandleGamePadLeftStick;
            input.OnGamePadRightStick -= HandleGamePadRightStick;
            input.OnGamePadThrowNShurikenMoveStarted -= HandleGamePadThrowNShurikenMoveStarted;
            input.OnGamePadThrowNShurikenMoveCanceled -= HandleGamePadThrowNShurikenMoveCanceled;
            input.OnGamePadShurikenCanceled -= HandleGamPadShurikenCanceled;
        }
    }

    /// <summary>
    /// Blocking input clears the stored state unless input is being maintained, so stale axes do
    /// not carry over. Unblocking re-reads the horizontal key that is currently held, so that key
    /// counts at once.
    /// </summary>
    public void SetInputable(bool isInputable)
    {
        this.isInputable = isInputable;
        
        if (!isInputable && !MaintainLastInput)
        {
            ClearLastInputState();
        }

        if(isInputable && Singleton<GameManager>.Instance != null && Singleton<GameManager>.Instance.InputManager != null)
        {
            float currentInputX = Singleton<GameManager>.Instance.InputManager.GetCurrentHorizontalInputState();
            // Readings within ±0.1 leave InputX unchanged. For example, 0.05 keeps the old value,
            // while -1 sets both InputX and lastInputX to -1.
            if(Mathf.Abs(currentInputX) > 0.1f)
            {
                InputX = currentInputX;
                lastInputX = InputX;
            }
        }
    }

    /// <summary>
    /// Reduces the raw axis to -1, 0 or 1: 0.3 becomes 1 and -0.8 becomes -1. While input is
    /// blocked, InputX keeps its previous value.
    /// </summary>
    private void HandleKeyboardMoveX(float dirX)
    {
        if (isInputable)
        {
            InputX = dirX > 0 ? 1 : dirX < 0 ? -1 : 0;
        }

        // When maintaining, the stored axis wins even over a new key event. Otherwise the current
        // InputX becomes the stored value.
        if (MaintainLastInput)
            InputX = lastInputX;
        else
        {
            lastInputX = InputX;
        }
    }

    /// <summary>
    /// JumpPressed stays true until the cancel event arrives. Press and release both raise
    /// KeyType.Jump, so listeners read JumpPressed to tell them apart.
    /// </summary>
    private void HandleJumpPerformed()
    {
        if (isInputable)
        {
            JumpPressed = true;
            lastJumpPressed = true;
            OnInputAction(KeyType.Jump);
        }
    }

    private void HandleJumpCanceled()
    {
        if (isInputable)
        {
            JumpPressed = false;
            lastJumpPressed = false;
            OnInputAction(KeyType.Jump);
        }
    }

    private void HandleAttackPerformed()
    {
        if (isInputable)
        {
            OnInputAction(KeyType.Attack);
        }
    }

    /// <summary>
    /// Strong attack is reported as KeyType.Skill2, and shuriken move as KeyType.Skill.
    /// </summary>
    private void HandleStrongAttackPerformed()
    {
        if (isInputable)
        {
            OnInputAction(KeyType.Skill2);
        }
    }

    private void HandleThrowPerformed()
    {
        if (isInputable)
        {
            OnInputAction(KeyType.Throw);
        }
    }

    private void HandleDashPerformed()
    {
        if(isInputable)
        {
            OnInputAction(KeyType.Dash);
        }
    }

    /// <summary>
    /// Unlike the horizontal handler, this one does nothing while input is blocked, so lastInputY
    /// is not refreshed then. A negative value raises Sit every time the event fires.
    /// </summary>
    private void HandleMoveMentVertical(float value)
    {
        if (isInputable)
        {
            if (isInputable)
            {
                InputY = value;
            }
            if (MaintainLastInput)
            {
                InputY = lastInputY;
            }
            else
            {
                lastInputY = InputY;
            }

            if (InputY < 0)
            {
                OnInputAction(KeyType.Sit);
            }
        }
    }

    private void HandleInteractivePerformed()
    {
        if(isInputable)
        {
            OnInputAction(KeyType.Interactive);
        }
    }

    private void HandleShurikenMovePerformed()
    {
        if(isInputable)
        {
            SkillPressed = true;
            OnInputAction(KeyType.Skill);
        }
    }

    private void HandleMultipleThrowPerformed()
    {
        if(isInputable)
        {
            OnInputAction(KeyType.MultipleThrow);
        }
    }

    /// <summary>
    /// Only the sign of x is used, so any tilt past the 0.1 dead zone counts as full left or right;
    /// y counts only past 0.7. Example: (0.3, -0.8) has a magnitude of about 0.85, so InputX
    /// becomes 1 and InputY becomes -1. The Sit branch below then zeroes InputX.
    /// </summary>
    private void HandleGamePadLeftStick(Vector2 direction)
    {
        if (isInputable && direction.magnitude > 0.1f)
        {
            InputX = Mathf.Sign(direction.x);
            if (Mathf.Abs(direction.y) > 0.7f)
            {
                InputY = Mathf.Sign(direction.y);
            }
            else
            {
                InputY = 0f;
            }
        }
        else
        {
            InputX = 0f;
            InputY = 0f;
        }

        if (MaintainLastInput)
            InputX = lastInputX;
        else
            lastInputX = InputX;

        // A downward tilt forces X and its stored copy to zero, even while maintaining, so it
        // never carries horizontal movement.
        if (InputY < 0)
        {
            InputX = 0f;
            lastInputX = 0f;
            OnInputAction(KeyType.Sit);
        }
    }

    /// <summary>
    /// RightStick is raised even while input is blocked, reporting a zero direction so listeners
    /// see the stick as released.
    /// </summary>
    private void HandleGamePadRightStick(Vector2 direction)
    {
        if(isInputable)
        {
            RightStickDirection = direction;
            IsRightStickPressed = direction.magnitude > 0.1f;
        }
        else
        {
            RightStickDirection = Vector2.zero;
            IsRightStickPressed = false;
        }
        OnInputAction(KeyType.RightStick);
    }

    /// <summary>
    /// LeftTriggerPressed latches the trigger, so holding it throws only once. It re-arms only on
    /// the cancel event, which is ignored while input is blocked.
    /// </summary>
    private void HandleGamePadThrowNShurikenMoveStarted()
    {
        if (isInputable && !LeftTriggerPressed)
        {
            LeftTriggerPressed = true;
            OnInputAction(KeyType.Throw);
        }
    }

    private void HandleGamePadThrowNShurikenMoveCanceled()
    {
        if (isInputable)
        {
            LeftTriggerPressed = false;
        }
    }

    private void HandleGamPadShurikenCanceled()
    {
        if(isInputable)
        {
            OnInputAction(KeyType.ShurikenClear);
        }
    }

    public void ClearLastInputState()
    {
        lastInputX = 0f;
        lastInputY = 0f;
        lastJumpPressed = false;

        InputX = 0f;
        InputY = 0f;
        JumpPressed = false;

        MaintainLastInput = false; // 강제로 input 따라가게 복귀
    }

    /// <summary>
    /// Live input is always blocked, even when maintain is false. With maintain true and a nonzero
    /// injected direction, each axis becomes its sign, so (0.4, -2) becomes X 1, Y -1, and both
    /// values are stored for replay.
    /// </summary>
    public void SetMaintainInput(bool maintain, Vector2? injectDir = null)
    {
        isInputable = false;
        MaintainLastInput = maintain;

        if (maintain && injectDir.HasValue && injectDir.Value != Vector2.zero)
        {
            InputX = Mathf.Sign(injectDir.Value.x);
            InputY = Mathf.Sign(injectDir.Value.y);
            lastInputX = InputX;
            lastInputY = InputY;
        }
    }

    /// <summary>
    /// Passes the negated camera z as depth, so for a camera looking along +z the point lands on
    /// the z = 0 plane. Needs Camera.main and Mouse.current to exist.
    /// </summary>
    public Vector3 WorldScreenMousePosition()
    {
        return Camera.main.ScreenToWorldPoint(new Vector3(Mouse.current.position.ReadValue().x, Mouse.current.position.ReadValue().y, -Camera.main.transform.position.z));
    }

    /// <summary>
    /// Returns 1 when the mouse is right of this object or level with it, and -1 otherwise.
    /// </summary>
    public float GetMouseDirection()
    {
        return Mathf.Sign(WorldScreenMousePosition().x - this.transform.position.x);
    }
    
    /// <summary>
    /// Returns early when no gamepad is connected. Otherwise each call starts its own coroutine.
    /// </summary>
    public void PlayGamePadMotor(float _time,float _lowFreq, float _highFreq)
    {
        if (Gamepad.current == null)
            return;

        StartCoroutine(PlayMotor(_time,_lowFreq,_highFreq));
    }

    public void PlayGamePadMotor(PlayerGamePadHapticInfo info)
    {
        PlayGamePadMotor(info.Duration,info.LowFrequency,info.HighFrequency);
    }

    private System.Collections.IEnumerator PlayMotor(float _time,float _lowFreq, float _highFreq)
    {
        var gamepad = Gamepad.current;
        if (gamepad == null) yield break;

        // Scales both motors by the vibration setting and clamps each to 0..1. With a setting of
        // 0.5, frequencies 0.8 and 0.4 become 0.4 and 0.2; a setting of 0 gives no rumble.
        float vibe = Singleton<GameManager>.Instance.GameSettingManager.GameSettingData.GamepadVibeAmount;

        float low = Mathf.Clamp01(_lowFreq * vibe);
        float high = Mathf.Clamp01(_highFreq * vibe);

        gamepad.SetMotorSpeeds(low, high);

        // Waits in unscaled time, so a slowed or zero time scale does not stretch the rumble.
        yield return new WaitForSecondsRealtime(_time);

        // Reads Gamepad.current again, because the device may have changed or been unplugged
        // during the wait.
        if (Gamepad.current != null)
        {
            Gamepad.current.SetMotorSpeeds(0f, 0f);
            Gamepad.current.PauseHaptics();
        }
    }
}
