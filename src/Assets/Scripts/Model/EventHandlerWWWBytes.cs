/// <summary>
/// Callback that WWWSingleton.RunRequestGetBytes calls with a successful download's bytes.
/// </summary>
public delegate void EventHandlerWWWBytes(byte[] bytes);
