/*
 * Holds one user's settings for the client. It starts from built-in defaults and overlays values
 * stored in a local .mdb database, read through the Jet OLE DB provider. The constructor fills
 * every field and then calls GetDBPreferences, which reads the user's Noders row and the
 * name/value rows in MyPreferences. It then normalizes the interval settings and calls
 * SetDBPreferences to write back if it corrected anything. SetDBPreferences replaces the user's
 * MyPreferences rows and updates the Noders row, so the public fields are the shared state for
 * both directions. Friend and ignore lists are stored as newline-terminated text, which
 * CreateSortedList rebuilds, and errors in each step are caught and passed to frmParent.LogErrors
 * rather than thrown.
 */
#region

using System;
using System.Collections;
using System.Data.OleDb;
using System.IO;

#endregion

namespace E2LinkAndLogger
{
    public class UserPreferences
    {
        public const int MajorVersion = 0;
        public const int ModerateVersion = 9;
        public const int MinorVersion = 9;
        public const int BuildVersion = 61;
        public const string StringVersion = "beta";
        public const int NumWUs = 57;
        public string LongVersion;
        public string Server;
        public string Username;
        public string Password;
        public DateTime LastCompactDate;
        public DateTime LastLowWUDate;
        public string LowWU1;
        public string LowWUID1;
        public string LowWU2;
        public string LowWUID2;
        public string LowWU3;
        public string LowWUID3;
        /// <summary>
        /// Kept as an int flag (default 0), written to Noders as its string form and parsed back
        /// with Convert.ToInt32 when loaded.
        /// </summary>
        public int RememberPassword;
        public string Cookie;
        /// <summary>
        /// After loading, this is rounded down to a multiple of 1000 and replaced by 120000 when
        /// under 60000. The constructor default of 600000 passes that check unchanged.
        /// </summary>
        public int OtherUsersRefresh;
        /// <summary>
        /// Key and value are the same trimmed name. The list is saved as one newline-terminated
        /// textValue row and rebuilt by CreateSortedList.
        /// </summary>
        public SortedList FriendList;
        public SortedList IgnoreList;
        public int ChatterboxPublicRefresh;
        public int ChatterboxPrivateRefresh;
        public int ChatterboxShowArchive;
        public int DaysToTrack;
        public int HomeNodeListCount;
        public int CountHomeNodeListTiesAsOne;
        /// <summary>
        /// Comma-separated text that is saved and loaded as a single textValue row, with no parsing
        /// in this class.
        /// </summary>
        public string HomeNodeLists;
        public int NodegelVisualizerWidth;
        public int NodegelVisualizerHeight;
        public string NodegelVisualizerDefaultChar;
        public string NodegelVisualizerCoolChar;
        public string NodegelVisualizerDaylogChar;
        public int FollowSoftLinks;
        public int SoftLinkSleepTime;


        /// <summary>
        /// Defaults are assigned before loading, so any setting without a stored row keeps its
        /// default. When a Noders row for u exists, the stored password read there replaces p.
        /// </summary>
        public UserPreferences(string u, string p)
        {
            Username = u;
            Password = p;
            // Must match the version constants above, since it is written by hand rather than
            // built from them.
            LongVersion = "0.9.9.61 beta";
            try
            {
                LastCompactDate = DateTime.Now;
                // Two months back is also the value GetDBPreferences restores when a stored date
                // lies in the future.
                LastLowWUDate = DateTime.Now.AddMonths(-2);
                LowWU1 = "E2 Link and Logger Client";
                LowWUID1 = "1386645";
                LowWU2 = "lannolio";
                LowWUID2 = "1386645";
                LowWU3 = "The Everything People Registry : United States : Pennsylvania";
                LowWUID3 = "1386645";
                Server = "http://www.everything2.com/";
                RememberPassword = 0;
                Cookie = "";
                OtherUsersRefresh = 600000;
                FriendList = new SortedList();
                IgnoreList = new SortedList();
                ChatterboxPublicRefresh = 60000;
                ChatterboxPrivateRefresh = 300000;
                ChatterboxShowArchive = 0;
                DaysToTrack = 180;
                HomeNodeListCount = 5;
                CountHomeNodeListTiesAsOne = 1;
                HomeNodeLists =
                    "1User Statistics,1Reputation (Highest),1Reputation (Lowest),1C! (Highest Reputation),1C! (Lowest Reputation),1Goodness (Most),1Goodness (Least),1Votes (Most),1Votes (Least),1Votes (Most Upvotes),1Votes (Most Downvotes),1C! (Most),1Non-C! (Highest Reputation)";
                NodegelVisualizerWidth = 1;
                NodegelVisualizerHeight = 1;
                NodegelVisualizerDefaultChar = "*";
                NodegelVisualizerCoolChar = "&hearts;";
                NodegelVisualizerDaylogChar = "d";
                FollowSoftLinks = 0;
                SoftLinkSleepTime = 9000;

                // Runs last so stored values overwrite the defaults above. GetDBPreferences
                // catches and logs its own exceptions with code 3, so a failed load leaves the
                // defaults, or whatever was set before the failure, in place.
                GetDBPreferences();
            }
            catch (Exception x)
            {
                // Logged under area PREF with code 1, which sets it apart from save (2) and load
                // (3) errors.
                frmParent.LogErrors("PREF", "1", x.Message + "\r\n" + x.StackTrace);
            }
        }

        /// <summary>
        ///     This method creates a sorted list from an e2 database string list
        /// </summary>
        public SortedList CreateSortedList(string strList)
        {
            var list = new SortedList();
            // SetDBPreferences ends every entry with a newline, so "a\nb\n" splits into
            // ["a","b",""] with upper bound 2. The loop then takes x = 0 and 1, leaving out the
            // trailing empty piece. Text without a final newline loses its last entry: "a" has
            // upper bound 0 and gives an empty list.
            string[] s = strList.Split("\n".ToCharArray());
            for (int x = 0; x < s.GetUpperBound(0); x++)
            {
                // SortedList.Add throws ArgumentException when two lines trim to the same key.
                // GetDBPreferences catches that, logs it and stops loading the remaining rows.
                list.Add(s[x].Trim(), s[x].Trim());
            }
            return list;
        }

        /// <summary>
        /// Saves by deleting every MyPreferences row for Username, updating the matching Noders
        /// row, then inserting one row per setting. The UPDATE adds no row, so Username must
        /// already exist in Noders. All statements share one connection with no transaction, so an
        /// exception partway leaves the delete applied and later rows unwritten; it is only logged
        /// with code 2.
        /// </summary>
        public void SetDBPreferences()
        {
            try
            {
                // The database file is looked up in the current working directory, so the result
                // depends on where the process was started.
                var con =
                    new OleDbConnection(
                        @"Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + Directory.GetCurrentDirectory() +
                        @"\E2LinkAndLogger.mdb;Jet OLEDB:Database Password=notsetJet OLEDB:Database");
                var cmd =
                    new OleDbCommand(
                        "DELETE FROM MyPreferences WHERE username=?", con);
                cmd.Parameters.AddWithValue("@username", Username);
                cmd.Connection.Open();
                // Only rows owned by Username are removed. Rows stored under 'E2 Link and Logger
                // Client', which GetDBPreferences also reads, stay untouched.
                cmd.ExecuteNonQuery();

                cmd =
                    new OleDbCommand(
                        "UPDATE Noders SET e2server=?, e2password=?, rememberPassword=? WHERE username=?", con);
                // OLE DB binds ? placeholders by position, so parameters must be added in the
                // order of the ? marks; the @ names are not matched.
                cmd.Parameters.AddWithValue("@e2server", Server);
                cmd.Parameters.AddWithValue("@e2password", Password);
                cmd.Parameters.AddWithValue("@rememberPassword", RememberPassword.ToString());
                cmd.Parameters.AddWithValue("@username", Username);
                cmd.ExecuteNonQuery();

                // Each setting is one row keyed by name. Integers go into numberValue and strings
                // into textValue, matching the column GetDBPreferences reads for that name.
                cmd =
                    new OleDbCommand(
                        "INSERT INTO MyPreferences (username, name, numberValue) VALUES (?, 'OtherUsersRefresh', ?)",
                        con);
                cmd.Parameters.AddWithValue("@username", Username);
                cmd.Parameters.AddWithValue("@numberValue", OtherUsersRefresh.ToString());
                cmd.ExecuteNonQuery();

                // Every entry is followed by a newline, so a list of a and b becomes "a\nb\n" and
                // an empty list becomes "". That is the form CreateSortedList reads back.
                string temp = "";
                foreach (string slot in FriendList.GetValueList())
                {
                    temp += slot + "\n";
                }
                cmd =
                    new OleDbCommand(
                        "INSERT INTO MyPreferences (username, name, textValue) VALUES (?, 'FriendList', ?)", con);
                cmd.Parameters.AddWithValue("@username", Username);
                cmd.Parameters.AddWithValue("@textValue", temp);
                cmd.ExecuteNonQuery();

                temp = "";
                foreach (string slot in IgnoreList.GetValueList())
                {
                    temp += slot + "\n";
                }
                cmd =
                    new OleDbCommand(
                        "INSERT INTO MyPreferences (username, name, textValue) VALUES (?, 'IgnoreList', ?)", con);
                cmd.Parameters.AddWithValue("@username", Username);
                cmd.Parameters.AddWithValue("@textValue", temp);
                cmd.ExecuteNonQuery();

                cmd =
                    new OleDbCommand(
                        "INSERT INTO MyPreferences (username, name, numberValue) VALUES (?, 'ChatterboxPublicRefresh', ?)",
                        con);
                cmd.Parameters.AddWithValue("@username", Username);
                cmd.Parameters.AddWithValue("@numberValue", ChatterboxPublicRefresh.ToString());
                cmd.ExecuteNonQuery();

                cmd =
                    new OleDbCommand(
                        "INSERT INTO MyPreferences (username, name, numberValue) VALUES (?, 'ChatterboxPrivateRefresh', ?)",
                        con);
                cmd.Parameters.AddWithValue("@username", Username);
                cmd.Parameters.AddWithValue("@numberValue", ChatterboxPrivateRefresh.ToString());
                cmd.ExecuteNonQuery();

                cmd =
                    new OleDbCommand(
                        "INSERT INTO MyPreferences (username, name, numberValue) VALUES (?, 'ChatterboxShowArchive', ?)",
                        con);
                cmd.Parameters.AddWithValue("@username", Username);
                cmd.Parameters.AddWithValue("@numberValue", ChatterboxShowArchive.ToString());
                cmd.ExecuteNonQuery();

                cmd =
                    new OleDbCommand(
                        "INSERT INTO MyPreferences (username, name, numberValue) VALUES (?, 'DaysToTrack', ?)", con);
                cmd.Parameters.AddWithValue("@username", Username);
                cmd.Parameters.AddWithValue("@numberValue", DaysToTrack.ToString());
                cmd.ExecuteNonQuery();

                cmd =
                    new OleDbCommand(
                        "INSERT INTO MyPreferences (username, name, numberValue) VALUES (?, 'HomeNodeListCount', ?)",
                        con);
                cmd.Parameters.AddWithValue("@username", Username);
                cmd.Parameters.AddWithValue("@numberValue", HomeNodeListCount.ToString());
                cmd.ExecuteNonQuery();

                cmd =
                    new OleDbCommand(
                        "INSERT INTO MyPreferences (username, name, numberValue) VALUES (?, 'CountHomeNodeListTiesAsOne', ?)",
                        con);
                cmd.Parameters.AddWithValue("@username", Username);
                cmd.Parameters.AddWithValue("@numberValue", CountHomeNodeListTiesAsOne.ToString());
                cmd.ExecuteNonQuery();

                cmd =
                    new OleDbCommand(
                        "INSERT INTO MyPreferences (username, name, textValue) VALUES (?, 'HomeNodeLists', ?)", con);
                cmd.Parameters.AddWithValue("@username", Username);
                cmd.Parameters.AddWithValue("@textValue", HomeNodeLists);
                cmd.ExecuteNonQuery();

                cmd =
                    new OleDbCommand(
                        "INSERT INTO MyPreferences (username, name, numberValue) VALUES (?, 'NodegelVisualizerWidth', ?)",
                        con);
                cmd.Parameters.AddWithValue("@username", Username);
                cmd.Parameters.AddWithValue("@numberValue", NodegelVisualizerWidth.ToString());
                cmd.ExecuteNonQuery();

                cmd =
                    new OleDbCommand(
                        "INSERT INTO MyPreferences (username, name, numberValue) VALUES (?, 'NodegelVisualizerHeight', ?)",
                        con);
                cmd.Parameters.AddWithValue("@username", Username);
                cmd.Parameters.AddWithValue("@numberValue", NodegelVisualizerHeight.ToString());
                cmd.ExecuteNonQuery();

                cmd =
                    new OleDbCommand(
                        "INSERT INTO MyPreferences (username, name, textValue) VALUES (?, 'NodegelVisualizerCoolChar', ?)",
                        con);
                cmd.Parameters.AddWithValue("@username", Username);
                cmd.Parameters.AddWithValue("@textValue", NodegelVisualizerCoolChar);
                cmd.ExecuteNonQuery();

                cmd =
                    new OleDbCommand(
                        "INSERT INTO MyPreferences (username, name, textValue) VALUES (?, 'NodegelVisualizerDefaultChar', ?)",
                        con);
                cmd.Parameters.AddWithValue("@username", Username);
                cmd.Parameters.AddWithValue("@textValue", NodegelVisualizerDefaultChar);
                cmd.ExecuteNonQuery();

                cmd =
                    new OleDbCommand(
                        "INSERT INTO MyPreferences (username, name, textValue) VALUES (?, 'NodegelVisualizerDaylogChar', ?)",
                        con);
                cmd.Parameters.AddWithValue("@username", Username);
                cmd.Parameters.AddWithValue("@textValue", NodegelVisualizerDaylogChar);
                cmd.ExecuteNonQuery();

                cmd =
                    new OleDbCommand(
                        "INSERT INTO MyPreferences (username, name, numberValue) VALUES (?, 'FollowSoftLinks', ?)", con);
                cmd.Parameters.AddWithValue("@username", Username);
                cmd.Parameters.AddWithValue("@numberValue", FollowSoftLinks.ToString());
                cmd.ExecuteNonQuery();

                cmd =
                    new OleDbCommand(
                        "INSERT INTO MyPreferences (username, name, numberValue) VALUES (?, 'SoftLinkSleepTime', ?)",
                        con);
                cmd.Parameters.AddWithValue("@username", Username);
                cmd.Parameters.AddWithValue("@numberValue", SoftLinkSleepTime.ToString());
                cmd.ExecuteNonQuery();

                // Rows for LastCompactDate, LastLowWUDate, LOWWU1 to LOWWU3 and Cookie are not
                // among those inserted above, so after the earlier delete this user has none of
                // them in MyPreferences.
                con.Close();
            }
            catch (Exception x)
            {
                frmParent.LogErrors("PREF", "2", x.Message + "\r\n" + x.StackTrace);
            }
        }

        /// <summary>
        /// Loads in two passes over one connection. Noders supplies password, remember flag, cookie
        /// and server, and then MyPreferences rows overwrite fields by name. Afterwards the
        /// intervals are rounded and floored, and SetDBPreferences saves only if something was
        /// corrected.
        /// </summary>
        public void GetDBPreferences()
        {
            try
            {
                var con =
                    new OleDbConnection(
                        (
                            ("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + Directory.GetCurrentDirectory() +
                             "\\E2LinkAndLogger.mdb;") + "Jet OLEDB:Database Password=notsetJet OLEDB:Database"));
                var cmd =
                    new OleDbCommand(
                        "SELECT * FROM Noders WHERE username=?", con);
                cmd.Parameters.AddWithValue("@username", Username);
                cmd.Connection.Open();
                OleDbDataReader dr = cmd.ExecuteReader();
                // Only the first matching Noders row is used; with none, these fields keep their
                // current values.
                if (dr.Read())
                {
                    Password = dr["e2password"].ToString();
                    // Convert.ToInt32 throws on an empty or non-numeric value, which jumps to the
                    // catch and skips the MyPreferences pass and the corrections below.
                    RememberPassword = Convert.ToInt32(dr["rememberPassword"].ToString());
                    Cookie = dr["cookie"].ToString();
                    Server = dr["e2server"].ToString();
                }
                dr.Close();

                cmd =
                    new OleDbCommand(
                        "SELECT * FROM MyPreferences WHERE username=? OR username='E2 Link and Logger Client'", con);
                cmd.Parameters.AddWithValue("@username", Username);
                dr = cmd.ExecuteReader();
                while (dr.Read())
                {
                    // Upper-casing makes name matching case-insensitive; names with no case below
                    // are ignored.
                    string name = dr["name"].ToString().ToUpper();

                    switch (name)
                    {
                        case "LASTCOMPACTDATE":
                            // Dates are stored as text and parsed by Convert.ToDateTime using the
                            // current culture, so a value written under a different date format
                            // may fail and end the load.
                            LastCompactDate = Convert.ToDateTime(dr["dateValue"].ToString());
                            break;
                        case "LASTLOWWUDATE":
                            LastLowWUDate = Convert.ToDateTime(dr["dateValue"].ToString());
                            break;
                        case "LOWWU1":
                            LowWU1 = dr["textValue"].ToString();
                            LowWUID1 = dr["numberValue"].ToString();
                            break;
                        case "LOWWU2":
                            LowWU2 = dr["textValue"].ToString();
                            LowWUID2 = dr["numberValue"].ToString();
                            break;
                        case "LOWWU3":
                            LowWU3 = dr["textValue"].ToString();
                            LowWUID3 = dr["numberValue"].ToString();
                            break;
                        case "SERVER":
                            // SERVER, REMEMBERPASSWORD and COOKIE rows, when present, override
                            // what Noders supplied, because this pass runs second.
                            Server = dr["textValue"].ToString();
                            break;
                        case "REMEMBERPASSWORD":
                            RememberPassword = Convert.ToInt32(dr["numberValue"].ToString());
                            break;
                        case "COOKIE":
                            Cookie = dr["textValue"].ToString();
                            break;
                        case "OTHERUSERSREFRESH":
                            OtherUsersRefresh = Convert.ToInt32(dr["numberValue"].ToString());
                            break;
                        case "FRIENDLIST":
                            FriendList = CreateSortedList(dr["textValue"].ToString());
                            break;
                        case "IGNORELIST":
                            IgnoreList = CreateSortedList(dr["textValue"].ToString());
                            break;
                        case "CHATTERBOXPUBLICREFRESH":
                            ChatterboxPublicRefresh = Convert.ToInt32(dr["numberValue"].ToString());
                            break;
                        case "CHATTERBOXPRIVATEREFRESH":
                            ChatterboxPrivateRefresh = Convert.ToInt32(dr["numberValue"].ToString());
                            break;
                        case "CHATTERBOXSHOWARCHIVE":
                            ChatterboxShowArchive = Convert.ToInt32(dr["numberValue"].ToString());
                            break;
                        case "DAYSTOTRACK":
                            DaysToTrack = Convert.ToInt32(dr["numberValue"].ToString());
                            break;
                        case "HOMENODELISTCOUNT":
                            HomeNodeListCount = Convert.ToInt32(dr["numberValue"].ToString());
                            break;
                        case "COUNTHOMENODELISTTIESASONE":
                            CountHomeNodeListTiesAsOne = Convert.ToInt32(dr["numberValue"].ToString());
                            break;
                        case "HOMENODELISTS":
                            HomeNodeLists = dr["textValue"].ToString();
                            break;
                        case "NODEGELVISUALIZERWIDTH":
                            NodegelVisualizerWidth = Convert.ToInt32(dr["numberValue"].ToString());
                            break;
                        case "NODEGELVISUALIZERHEIGHT":
                            NodegelVisualizerHeight = Convert.ToInt32(dr["numberValue"].ToString());
                            break;
                        case "NODEGELVISUALIZERDEFAULTCHAR":
                            NodegelVisualizerDefaultChar = dr["textValue"].ToString();
                            break;
                        case "NODEGELVISUALIZERCOOLCHAR":
                            NodegelVisualizerCoolChar = dr["textValue"].ToString();
                            break;
                        case "NODEGELVISUALIZERDAYLOGCHAR":
                            NodegelVisualizerDaylogChar = dr["textValue"].ToString();
                            break;
                        case "FOLLOWSOFTLINKS":
                            FollowSoftLinks = Convert.ToInt32(dr["numberValue"].ToString());
                            break;
                        case "SOFTLINKSLEEPTIME":
                            SoftLinkSleepTime = Convert.ToInt32(dr["numberValue"].ToString());
                            break;
                    }
                }
                dr.Close();
                con.Close();

                // Integer division drops the remainder: 90500 / 1000 = 90, times 1000 = 90000.
                // Negative values round toward zero, so -1500 becomes -1000 and still fails the
                // checks below.
                OtherUsersRefresh = (OtherUsersRefresh/1000)*1000;
                ChatterboxPublicRefresh = (ChatterboxPublicRefresh/1000)*1000;
                ChatterboxPrivateRefresh = (ChatterboxPrivateRefresh/1000)*1000;
                SoftLinkSleepTime = (SoftLinkSleepTime/1000)*1000;
                bool fixPreferences = false;
                // A value under 60000 resets to 120000. For example, a stored 59999 rounds to
                // 59000 and then becomes 120000, which differs from the constructor default of
                // 600000.
                if (OtherUsersRefresh < 60000)
                {
                    OtherUsersRefresh = 2*60*1000;
                    fixPreferences = true;
                }
                if (ChatterboxPublicRefresh < 60000)
                {
                    ChatterboxPublicRefresh = 2*60*1000;
                    fixPreferences = true;
                }
                // The private refresh has a higher floor, 120000, and resets to 600000, even
                // though its constructor default is 300000.
                if (ChatterboxPrivateRefresh < 120000)
                {
                    ChatterboxPrivateRefresh = 10*60*1000;
                    fixPreferences = true;
                }
                // Floor 2000, reset 10000; the constructor default of 9000 passes unchanged.
                if (SoftLinkSleepTime < 2000)
                {
                    SoftLinkSleepTime = 10*1000;
                    fixPreferences = true;
                }
                // A stored date in the future is moved back to two months before now, the same as
                // the constructor default.
                if (LastLowWUDate > DateTime.Now)
                {
                    LastLowWUDate = DateTime.Now.AddMonths(-2);
                    fixPreferences = true;
                }
                // Writes only when a correction was made, so a normal load does no writes.
                // SetDBPreferences opens its own connection, after this one has been closed.
                if (fixPreferences)
                {
                    SetDBPreferences();
                }
            }
            catch (Exception x)
            {
                // After a failure, fields read so far keep their new values, and rounding and
                // floors are not applied.
                frmParent.LogErrors("PREF", "3", x.Message + "\r\n" + x.StackTrace);
            }
        }

        /// <summary>
        ///     Get the next node id in the list of WUs
        /// </summary>
        public string GetLastNodeID()
        {
            // Random.Next(1, 15) returns 1 through 14. Each of the five ids therefore has a 1 in
            // 14 chance, and the other nine values (9 in 14) return an empty string, which callers
            // must handle.
            var r = new Random();
            switch (r.Next(1, 15))
            {
                case 1:
                    return LowWUID1;
                case 2:
                    return LowWUID2;
                case 3:
                    return LowWUID3;
                case 4:
                    return "1386645"; // E2 Link and Logger Client
                case 5:
                    return "1323377";
                default:
                    return "";
            }
        }
    }
}
