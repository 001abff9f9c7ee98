/*
 * Win, loss and draw counts kept per uuid in UserData under the key "Stats-" plus the uuid, stored
 * as text such as "W:3,L:1,D:0" that ToString writes and the string constructor reads back.
 */
using System;
using SelneRa;

public class PWFStats {
    public int Wins = 0;
    public int Losses = 0;
    public int Draws = 0;

    public PWFStats() {
    }
    /// <summary>
    /// Parses comma-separated Key:value pairs in any order; unknown keys are skipped, and a value
    /// that fails to parse sets that count to 0.
    /// </summary>
    public PWFStats(string data) {
        string[] stats = data.Split(',');
        for (int i = 0; i < stats.Length; ++i) {
            string[] pairs = stats[i].Split(':');
            if (pairs[0] == "W") {
                int.TryParse(pairs[1], out Wins);
            } else if (pairs[0] == "L") {
                int.TryParse(pairs[1], out Losses);
            } else if (pairs[0] == "D") {
                int.TryParse(pairs[1], out Draws);
            }
        }
    }

    public int TotalMatchesPlayed() {
        // Example: W:3,L:1,D:2 gives 6 matches.
        return Wins + Losses + Draws;
    }

    public static PWFStats Load(string uuid) {
        try {
            if (UserData.HasKey("Stats-" + uuid)) {
                return new PWFStats(UserData.GetString("Stats-" + uuid));
            }
            return new PWFStats();
        } catch (Exception e) {
            CGDebug.LogException("PWFStats:Load : " + e.Message, CGDebug.Priority.High);
            return new PWFStats();
        }
    }
    public void Save(string uuid) {
        // Overwrites the stored string and saves UserData at once.
        UserData.AddData("Stats-" + uuid, ToString());
        UserData.Save();
    }

    public override string ToString() {
        return string.Format("W:{0},L:{1},D:{2}", Wins, Losses, Draws);
    }
}
