/// <summary>
/// Event signature handing a sender object and MessageHandlerArgs to each subscriber.
/// </summary>
public delegate void OnMessageHandler(object sender, MessageHandlerArgs e);
