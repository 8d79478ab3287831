/// <summary>
/// The Prefabs sub-folder a pooled object is loaded from.
/// </summary>
public enum PoolType
{
    Map, Effect, Bomm
}
