// Stand-in for PhotonTargets and PunRPCAttribute (Photon PUN classic): who an RPC goes to, and the mark on
// methods that may be called by PhotonView.RPC.
public enum PhotonTargets
{
    All,
    Others,
    MasterClient,
    AllBuffered,
    OthersBuffered,
    AllViaServer,
    AllBufferedViaServer
}

[System.AttributeUsage(System.AttributeTargets.Method)]
public class PunRPCAttribute : System.Attribute
{
}
