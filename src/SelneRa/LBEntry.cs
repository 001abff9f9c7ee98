/*
 * Plain data classes for one leaderboard row: a score, a rank, a member key, and a nested member
 * profile with picture URL, name, country, goals and levels.
 */
namespace SelneRa
{
    public class MemberData
    {
        public string picUrl { get; set; }
        public string name { get; set; }
        public string country { get; set; }
        public int goals { get; set; }
        public int levels { get; set; }
    }

    public class LBEntry
    {
        public long score { get; set; }
        public int rank { get; set; }
        public MemberData member_data { get; set; }
        public string member { get; set; }
    }
}
