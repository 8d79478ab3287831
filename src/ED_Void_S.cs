/// <summary>
/// A callback with one string.
/// </summary>
public delegate void ED_Void_S(string s);
