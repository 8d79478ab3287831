/// <summary>
/// A callback with one parameter of any type.
/// </summary>
public delegate void ED_1Param<T>(T t);
