/// <summary>
/// 游戏按键(动作)
/// </summary>
public enum KeyEnum
{
    None,
    Up,
    Down,
    Left,
    Right,
    Shield,
    Jump,
    AttackA,
    AttackB,
    AttackC,
    Use,
    Backpack,
    Menu,
    /// <summary>
    /// A, B and C are aliases with the same values as AttackA, AttackB and AttackC.
    /// </summary>
    A = AttackA,
    B = AttackB,
    C = AttackC,
}
