// Stand-in for the E2 server, which can't be reached here. A small HttpListener program that answers
// only the requests the client makes on index.pl, each computed from the seed data (seed.xml beside it)
// and from what the client sends while it runs. Start: mono E2Server.exe [port] (port 80 by default).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Xml.Linq;

namespace E2Server
{
    /// <summary>
    /// Holds all state in the one XElement read from the seed file. Its seeded messages get ids
    /// from 1 upward and times one minute apart, the last a minute before start. The thread started
    /// by Start takes requests one at a time and builds each answer under a lock on that element. A
    /// request merges any POST form over the query. It finds its user from a userpass cookie of
    /// name and token, where the token is the first 8 bytes of SHA-1 over name:password in
    /// lowercase hex, or from op=login, which sets that cookie, and it records when that user was
    /// last seen. It then posts chatter or changes room for that user and chooses an answer by the
    /// node parameter: a named ticker built from the data, or else the node found by title or
    /// node_id, given as XML or HTML, where a different lastnode_id adds a hit to the soft link
    /// between the two nodes. A failing answer goes back as status 500 with the exception text, and
    /// Stop ends the serving loop by closing the listener.
    /// </summary>
    public class Server
    {
        public readonly XElement Data;
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, DateTime> seen = new Dictionary<string, DateTime>();
        private readonly Random random = new Random();
        private int nextMessage = 1;

        public Server(string seedFile)
        {
            Data = XElement.Load(seedFile);
            List<XElement> messages = Data.Elements("message").ToList();
            for (int i = 0; i < messages.Count; i++)
                Stamp(messages[i], DateTime.Now.AddMinutes(i - messages.Count));
        }

        public static void Main(string[] args)
        {
            Server server = new Server(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.xml"));
            int port = args.Length > 0 ? Convert.ToInt32(args[0]) : 80;
            server.Start(port);
            Console.WriteLine("E2 server stand-in listening on port " + port);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start(int port)
        {
            listener.Prefixes.Add("http://+:" + port + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                byte[] body;
                try
                {
                    lock (Data)
                        body = Encoding.UTF8.GetBytes(Answer(context.Request, context.Response));
                }
                catch (Exception e)
                {
                    context.Response.StatusCode = 500;
                    body = Encoding.UTF8.GetBytes(e.ToString());
                }
                try
                {
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        private string Answer(HttpListenerRequest request, HttpListenerResponse response)
        {
            NameValueCollection q = HttpUtility.ParseQueryString(request.Url.Query);
            if (request.HttpMethod == "POST")
            {
                NameValueCollection form = HttpUtility.ParseQueryString(new StreamReader(request.InputStream).ReadToEnd());
                foreach (string key in form.AllKeys)
                    q.Set(key, form[key]);
            }

            XElement me = null;
            Match cookie = Regex.Match(request.Headers["Cookie"] + "", "userpass=([^;]+)");
            if (cookie.Success)
            {
                string[] pass = Uri.UnescapeDataString(cookie.Groups[1].Value).Split('|');
                me = User(pass[0]);
                if (me != null && Token(me) != pass.Last())
                    me = null;
            }
            if (q["op"] == "login")
            {
                XElement user = User(q["user"]);
                if (user != null && (string)user.Attribute("password") == q["passwd"])
                {
                    me = user;
                    response.AppendHeader("Set-Cookie", "userpass=" + Uri.EscapeDataString(Name(me) + "|" + Token(me)) + "; path=/");
                }
            }
            if (me != null)
                seen[Name(me)] = DateTime.Now;
            if (me != null && q["op"] == "message" && (q["message"] + "").Trim() != "")
                Talk(me, q["message"].Trim());
            if (me != null && q["changeroom"] != null)
                me.SetAttributeValue("room", q["changeroom"]);

            response.ContentType = "text/xml";
            switch (q["node"])
            {
                case "Universal Message XML Ticker":
                    return Chatter(me, q["for_node"]);
                case "Other Users XML Ticker II":
                    return OtherUsers();
                case "Available Rooms XML Ticker":
                    return "<rooms>" + string.Concat(Data.Elements("room").Select(Link)) + "</rooms>";
                case "Client Version XML Ticker":
                    return ClientVersion(request);
                case "User Search XML Ticker II":
                    return UserSearch(me, q);
                case "Cool Nodes XML Ticker II":
                    return CoolNodes(q);
                case "Editor Cools XML Ticker":
                    return EditorCools(Count(q["count"], 10));
                case "Everything's Best Users XML Ticker":
                    return BestUsers(q["ebu_noadmins"] == "1");
                case "New Writeups XML Ticker":
                    return NewWriteups(Count(q["count"], 15));
                case "Node Heaven XML Ticker":
                    return NodeHeaven(me, q["visitnode_id"]);
                case "Random Nodes XML Ticker":
                    return RandomNodes();
                case "E2 XML Search Interface":
                    return Search(q["keywords"] + "", q["typerestrict"] ?? "e2node");
            }
            XElement node = q["node"] != null ? Titled(q["node"]) : ById(q["node_id"]);
            if (q["displaytype"] == "xmltrue")
                return node == null ? "<nothing />" : "<node node_id=\"" + Id(node) + "\" title=\"" + X(Title(node)) + "\"><type>" + Type(node) + "</type><softlinks>" + string.Concat(SoftLinks(node).Select(Link)) + "</softlinks></node>";
            response.ContentType = "text/html";
            if (node == null)
                return "<html><body><h1>Not found</h1></body></html>";
            XElement from = ById(q["lastnode_id"]);
            if (from != null && from != node)
                SoftLink(from, node);
            return "<html><head><title>" + X(Title(node)) + "</title></head><body><h1>" + X(Title(node)) + "</h1><p>" + Type(node) + "</p><h2>Soft links</h2>" +
                string.Concat(SoftLinks(node).Select(n => "<a href=\"index.pl?node_id=" + Id(n) + "&amp;lastnode_id=" + Id(node) + "\">" + X(Title(n)) + "</a><br>")) + "</body></html>";
        }

        // ----- The chatterbox -----

        private void Talk(XElement me, string text)
        {
            XElement message = new XElement("message", new XAttribute("from", Name(me)));
            Match msg = Regex.Match(text, "^/msg\\s+(\\S+)\\s+([\\s\\S]+)$", RegexOptions.IgnoreCase);
            if (msg.Success)
            {
                XElement to = User(msg.Groups[1].Value.Replace('_', ' '));
                if (to == null)
                    return;
                message.SetAttributeValue("to", Name(to));
                text = msg.Groups[2].Value;
            }
            else
                message.SetAttributeValue("room", Room(me));
            message.Value = text;
            Stamp(message, DateTime.Now);
            Data.Add(message);
        }

        private string Chatter(XElement me, string forNode)
        {
            StringBuilder xml = new StringBuilder("<CHATTER>");
            IEnumerable<XElement> messages;
            if (forNode == "me")
            {
                string name = me == null ? "" : Name(me);
                messages = Data.Elements("message").Where(m => (string)m.Attribute("to") == name);
            }
            else
            {
                string room = forNode == "1102338" || forNode == null ? "0" : forNode;
                XElement place = ById(room == "0" ? "1102338" : room);
                xml.Append("<topic>" + X(place == null ? "" : (string)place.Attribute("topic")) + "</topic>");
                messages = Data.Elements("message").Where(m => m.Attribute("to") == null && (string)m.Attribute("room") == room);
            }
            foreach (XElement m in messages.Reverse().Take(30).Reverse())
            {
                xml.Append("<msg msg_id=\"" + m.Attribute("id").Value + "\" msg_time=\"" + m.Attribute("time").Value + "\"" +
                    ((string)m.Attribute("archived") == "1" ? " archive=\"1\"" : "") + "><from>" + Link(User((string)m.Attribute("from"))) + "</from>");
                XElement group = Data.Elements("usergroup").FirstOrDefault(g => Name(g) == (string)m.Attribute("group"));
                if (group != null)
                    xml.Append("<grp>" + Link(group) + "</grp>");
                xml.Append("<txt>" + X(m.Value) + "</txt></msg>");
            }
            return xml.Append("</CHATTER>").ToString();
        }

        private string OtherUsers()
        {
            StringBuilder xml = new StringBuilder("<otherusers>");
            foreach (XElement u in Data.Elements("user").Where(u => (string)u.Attribute("online") == "1" || (seen.ContainsKey(Name(u)) && seen[Name(u)] > DateTime.Now.AddMinutes(-10))))
            {
                xml.Append("<user e2god=\"" + u.Attribute("god").Value + "\" ce=\"" + u.Attribute("ce").Value + "\" edev=\"" + u.Attribute("edev").Value +
                    "\" xp=\"" + u.Attribute("xp").Value + "\" borged=\"" + u.Attribute("borged").Value + "\">" + Link(u));
                XElement room = ById(Room(u));
                if (room != null && Room(u) != "0")
                    xml.Append("<room node_id=\"" + Id(room) + "\">" + X(Title(room)) + "</room>");
                xml.Append("</user>");
            }
            return xml.Append("</otherusers>").ToString();
        }

        // ----- Tickers over the writeups -----

        private string ClientVersion(HttpListenerRequest request)
        {
            StringBuilder xml = new StringBuilder("<clientregistry>");
            foreach (XElement c in Data.Elements("client"))
                xml.Append("<client client_class=\"" + X(c.Attribute("class").Value) + "\"><version>" + X(c.Attribute("version").Value) +
                    "</version><homepage>http://" + request.Url.Authority + "/index.pl?node=E2+Link+and+Logger+Client</homepage><download>http://" +
                    request.Url.Authority + "/index.pl?node=E2+Link+and+Logger+Client</download><maintainer>" + X(c.Attribute("maintainer").Value) + "</maintainer></client>");
            return xml.Append("</clientregistry>").ToString();
        }

        private string UserSearch(XElement me, NameValueCollection q)
        {
            string author = q["searchuser"] + "";
            bool own = me != null && String.Compare(Name(me), author, true) == 0;
            IEnumerable<XElement> found = Writeups().Where(w => String.Compare((string)w.Attribute("author"), author, true) == 0);
            if (q["sort"] == "rep")
                found = found.OrderByDescending(w => (int)w.Attribute("rep"));
            else if (q["sort"] == "title")
                found = found.OrderBy(w => Title(w.Parent), StringComparer.OrdinalIgnoreCase);
            else
                found = found.OrderBy(w => (string)w.Attribute("created"));
            StringBuilder xml = new StringBuilder("<usersearch>");
            foreach (XElement w in found.Skip(Count(q["startat"], 0)).Take(Count(q["limit"], 50)))
            {
                xml.Append("<wu createtime=\"" + w.Attribute("created").Value + "\" cools=\"" + w.Elements("cool").Count() + "\" wrtype=\"" + w.Attribute("type").Value + "\"");
                if (own)
                    xml.Append(" reputation=\"" + w.Attribute("rep").Value + "\" upvotes=\"" + w.Attribute("up").Value + "\" downvotes=\"" + w.Attribute("down").Value + "\"");
                xml.Append(">" + Link(w) + "<parent>" + Link(w.Parent) + "</parent></wu>");
            }
            return xml.Append("</usersearch>").ToString();
        }

        private string CoolNodes(NameValueCollection q)
        {
            var cools = Data.Descendants("cool").Select(c => new { Cool = c, Writeup = c.Parent })
                .Where(c => q["writtenby"] == null || String.Compare((string)c.Writeup.Attribute("author"), q["writtenby"], true) == 0)
                .Where(c => q["cooledby"] == null || String.Compare((string)c.Cool.Attribute("by"), q["cooledby"], true) == 0);
            switch (q["sort"])
            {
                case "oldercool":
                    cools = cools.OrderBy(c => (string)c.Cool.Attribute("when"));
                    break;
                case "highestrep":
                    cools = cools.OrderByDescending(c => (int)c.Writeup.Attribute("rep"));
                    break;
                case "lowestrep":
                    cools = cools.OrderBy(c => (int)c.Writeup.Attribute("rep"));
                    break;
                case "tstamp":
                    cools = cools.OrderByDescending(c => (string)c.Writeup.Attribute("created"));
                    break;
                default:
                    cools = cools.OrderByDescending(c => (string)c.Cool.Attribute("when"));
                    break;
            }
            return "<coolnodes>" + string.Concat(cools.Skip(Count(q["startat"], 0)).Take(Count(q["limit"], 50)).Select(c =>
                "<cool><writeup>" + Link(c.Writeup) + "</writeup><author>" + Link(User((string)c.Writeup.Attribute("author"))) +
                "</author><cooledby>" + Link(User((string)c.Cool.Attribute("by"))) + "</cooledby></cool>")) + "</coolnodes>";
        }

        private string EditorCools(int count)
        {
            return "<editorcools>" + string.Concat(Data.Descendants("endorse").OrderByDescending(e => (string)e.Attribute("when")).Take(count).Select(e =>
                "<edselection><endorsed node_id=\"" + Id(User((string)e.Attribute("by"))) + "\">" + X((string)e.Attribute("by")) + "</endorsed>" + Link(e.Parent) + "</edselection>")) + "</editorcools>";
        }

        private string BestUsers(bool noAdmins)
        {
            return "<EBU>" + string.Concat(Data.Elements("user").Where(u => !noAdmins || (string)u.Attribute("god") != "1").OrderByDescending(u => (int)u.Attribute("xp")).Select(u =>
                "<bestuser><experience>" + Math.Max(0, (int)u.Attribute("xp")) + "</experience><writeups>" + Writeups().Count(w => (string)w.Attribute("author") == Name(u)) +
                "</writeups>" + Link(u) + "<level value=\"" + u.Attribute("level").Value + "\">" + u.Attribute("level").Value + "</level></bestuser>")) + "</EBU>";
        }

        private string NewWriteups(int count)
        {
            return "<newwriteups>" + string.Concat(Writeups().OrderByDescending(w => (string)w.Attribute("created")).Take(count).Select(w =>
                "<wu wrtype=\"" + w.Attribute("type").Value + "\">" + Link(w) + "<author>" + Link(User((string)w.Attribute("author"))) + "</author><parent>" + Link(w.Parent) + "</parent></wu>")) + "</newwriteups>";
        }

        private string NodeHeaven(XElement me, string visit)
        {
            string name = me == null ? "" : Name(me);
            IEnumerable<XElement> angels = Data.Elements("angel").Where(a => (string)a.Attribute("user") == name);
            if (visit != null)
                angels = angels.Where(a => Id(a) == visit);
            return "<nodeheaven>" + string.Concat(angels.Select(a => "<nodeangel node_id=\"" + Id(a) + "\" title=\"" + X(Title(a)) + "\" reputation=\"" + a.Attribute("rep").Value +
                "\" createtime=\"" + a.Attribute("created").Value + "\">" + (visit != null ? X(a.Value) : "") + "</nodeangel>")) + "</nodeheaven>";
        }

        private string RandomNodes()
        {
            List<XElement> wits = Data.Elements("wit").ToList();
            return "<randomnodes><wit>" + X(wits[random.Next(wits.Count)].Value) + "</wit>" +
                string.Concat(Data.Elements("node").OrderBy(n => random.Next()).Take(5).Select(Link)) + "</randomnodes>";
        }

        private string Search(string keywords, string type)
        {
            string[] words = keywords.ToLower().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            return "<searchresults>" + string.Concat(Data.Elements().Where(n => n.Attribute("id") != null && Type(n) == type && words.Length > 0 &&
                words.All(w => Title(n).ToLower().Contains(w))).Select(Link)) + "</searchresults>";
        }

        // ----- Soft links -----

        private void SoftLink(XElement from, XElement to)
        {
            XElement link = Data.Elements("softlink").FirstOrDefault(l => (l.Attribute("a").Value == Id(from) && l.Attribute("b").Value == Id(to)) ||
                (l.Attribute("a").Value == Id(to) && l.Attribute("b").Value == Id(from)));
            if (link == null)
                Data.Add(link = new XElement("softlink", new XAttribute("a", Id(from)), new XAttribute("b", Id(to)), new XAttribute("hits", 0)));
            link.SetAttributeValue("hits", (int)link.Attribute("hits") + 1);
        }

        private IEnumerable<XElement> SoftLinks(XElement node)
        {
            return Data.Elements("softlink").OrderByDescending(l => (int)l.Attribute("hits"))
                .Select(l => l.Attribute("a").Value == Id(node) ? ById(l.Attribute("b").Value) : l.Attribute("b").Value == Id(node) ? ById(l.Attribute("a").Value) : null)
                .Where(n => n != null);
        }

        // ----- The data -----

        private void Stamp(XElement message, DateTime time)
        {
            message.SetAttributeValue("id", nextMessage++);
            message.SetAttributeValue("time", time.ToString("yyyyMMddHHmmss"));
        }

        private IEnumerable<XElement> Writeups()
        {
            return Data.Elements("node").Elements("writeup");
        }

        private XElement User(string name)
        {
            return Data.Elements("user").FirstOrDefault(u => String.Compare(Name(u), name, true) == 0);
        }

        private XElement ById(string id)
        {
            return id == null ? null : Data.Descendants().FirstOrDefault(n => (string)n.Attribute("id") == id && n.Name != "message");
        }

        private XElement Titled(string title)
        {
            return Data.Elements().Where(n => n.Attribute("id") != null && n.Name != "message" && n.Name != "angel")
                .OrderBy(n => n.Name == "node" ? 0 : 1).FirstOrDefault(n => String.Compare(Title(n), title.Trim(), true) == 0);
        }

        private static string Name(XElement e)
        {
            return (string)e.Attribute("name");
        }

        private static string Id(XElement e)
        {
            return (string)e.Attribute("id");
        }

        private static string Room(XElement user)
        {
            return (string)user.Attribute("room") ?? "0";
        }

        private static string Title(XElement e)
        {
            if (e.Name == "writeup")
                return (string)e.Parent.Attribute("title") + " (" + e.Attribute("type").Value + ")";
            return (string)e.Attribute("title") ?? Name(e);
        }

        private static string Type(XElement e)
        {
            return e.Name == "node" ? "e2node" : e.Name.ToString();
        }

        private static string Link(XElement e)
        {
            return "<e2link node_id=\"" + Id(e) + "\">" + X(Title(e)) + "</e2link>";
        }

        private static string Token(XElement user)
        {
            byte[] hash = SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(Name(user) + ":" + user.Attribute("password").Value));
            return BitConverter.ToString(hash, 0, 8).Replace("-", "").ToLower();
        }

        private static int Count(string value, int otherwise)
        {
            int n;
            return Int32.TryParse(value, out n) && n >= 0 ? n : otherwise;
        }

        private static string X(string s)
        {
            return (s + "").Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
        }
    }
}
