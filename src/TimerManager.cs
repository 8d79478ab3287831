/// <summary>
/// Scene-wide timer holder. Callers only make sure it exists.
/// </summary>
public class TimerManager : Singleton<TimerManager>
{
}
