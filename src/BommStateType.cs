/// <summary>
/// Bomb states: Birth places it, Idle lies free to pick up, Hold is carried, Fly is thrown,
/// Explode is gone off.
/// </summary>
public enum BommStateType
{
    Birth,
    Idle,
    Hold,
    Fly,
    Explode,
}
