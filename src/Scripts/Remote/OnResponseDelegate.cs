/// <summary>
/// Callback that hands over a response of any type as object.
/// </summary>
public delegate void OnResponseDelegate(object response);
