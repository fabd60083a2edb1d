using System;

/// <summary>
/// Despite [Flags], these are distinct codes: ShurikenChanged (3) equals HpChanged | MoneyChanged
/// bitwise, so compare with equality, not HasFlag.
/// </summary>
[Flags]
public enum ModelEventType
{
    Default = 0,    // 밸류값 없이 메서드 호출할 때 사용 예정

    // 각각 독립적인 이벤트
    HpChanged           = 1,    // int   : 플레이어 Hp
    MoneyChanged        = 2,    // int   : 보유 머니
    ShurikenChanged     = 3,    // int   : 잉크별 보유 수리검과 최대 수리검, 최대치 (1.int 보유한 수, 2.int 최대치)
    LoadoutChanged      = 4,    // bool  : 수리검 Hit 시
    LifeChanged         = 5,    // int   : 플레이어 원혼 수
    Init                = 6,    // none  : 시작 시 최초 데이터 로드
    WeakPointChanged    = 7,    // bool, opt<bool> : (키값의 활성화 여부, 해당 키 상태의 선택 여부)
    RewardChanged       = 8,    // Object : 해당 오브젝트 (해제 시 Null, IUnLock 타입, 실시간 바뀐 상태를 알 수 있는 더 입력받는 매개변수 필요할 수도)
    StaminaCharged      = 9,    // int  : 최종 스태미나 양
    KillStaminaCharge   = 10,   // int  : 처치 회복량
    AttackStaminaCharge = 11,   // int  : 적중 회복량
    LessStamina         = 12,   //     : 스태미나 부족
    SkillPointChanged   = 13,   // int, int : 1. 전체 스킬 포인트, 2.해당 스킬 포인트
    SkillSwitched       = 14,   // bool, enum PlayerSillType : 1. true에 등록, false에서 삭제
    SkillChanged        = 15,   // enum PlayerSillType : 해당 스킬 타입
    SettingChanged      = 16,   // key, value
    MapChanged          = 17,   // int : 맵이 변경될 때
    /// <summary>
    /// Value 18 is not assigned; new events should not reuse existing numbers.
    /// </summary>
    PlayerRespawn       = 19,   // none : 플레이어 리스폰시
    BuffChanged         = 20,   // none : 버프 변경시
    Save                = 21,   // none : 저장 시
    MapNameShow         = 22,   // string : 해당 map Name으로 출력
}
