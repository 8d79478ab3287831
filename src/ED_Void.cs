/// <summary>
/// A callback without parameters.
/// </summary>
public delegate void ED_Void();
