/// <summary>
/// Callback receiving a web service event, its string data and the caller's user data.
/// </summary>
public delegate void WebServiceEventHandler(SelneRa.WebServiceEvent inEvent, string inData, object inUserData);
