namespace SelneRa.Networking
{
    /// <summary>
    /// A player connected to the current room, as the network backend sees it: its number in the
    /// room (ID) and its name.
    /// </summary>
    public class CGNetworkPlayer
    {
        public CGNetworkPlayer(int id, string name, bool isLocal)
        {
            ID = id;
            Name = name;
            IsLocal = isLocal;
        }

        public int ID { get; private set; }

        public string Name { get; private set; }

        public bool IsLocal { get; private set; }

        public override string ToString()
        {
            return "#" + ID + " '" + Name + "'" + (IsLocal ? " (local)" : string.Empty);
        }
    }
}
