// Stand-in for Internet Explorer's ActiveX browser control (AxSHDocVw.AxWebBrowser), a Windows-only
// renderer that can't be had here. A plain control with the members frmChatterbox uses: Navigate reads
// a local page (file: URL), shows its text a line to a LinkLabel with each <A href> as a clickable link,
// and raises BeforeNavigate2 and NavigateComplete2 as the real control does. Clicking a link navigates to it.
using System;
using System.ComponentModel;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace AxSHDocVw
{
    public class DWebBrowserEvents2_BeforeNavigate2Event
    {
        public object uRL;
        public bool cancel;

        public DWebBrowserEvents2_BeforeNavigate2Event(object uRL)
        {
            this.uRL = uRL;
        }
    }

    public class DWebBrowserEvents2_NavigateComplete2Event
    {
        public object uRL;

        public DWebBrowserEvents2_NavigateComplete2Event(object uRL)
        {
            this.uRL = uRL;
        }
    }

    public delegate void DWebBrowserEvents2_BeforeNavigate2EventHandler(object sender, DWebBrowserEvents2_BeforeNavigate2Event e);

    public delegate void DWebBrowserEvents2_NavigateComplete2EventHandler(object sender, DWebBrowserEvents2_NavigateComplete2Event e);

    public class AxWebBrowser : FlowLayoutPanel, ISupportInitialize
    {
        // Mono's LinkLabel measures each piece of text and each link as a character range, and GDI+ takes at most 32
        private const int LinksPerLabel = 10;
        public event DWebBrowserEvents2_BeforeNavigate2EventHandler BeforeNavigate2;
        public event DWebBrowserEvents2_NavigateComplete2EventHandler NavigateComplete2;
        public ContainerControl ContainingControl;
        public AxHost.State OcxState;
        private string location = "";

        public AxWebBrowser()
        {
            AutoScroll = true;
            FlowDirection = FlowDirection.TopDown;
            WrapContents = false;
            BackColor = System.Drawing.SystemColors.Window;
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public void Navigate(string url, ref object flags, ref object targetFrameName, ref object postData, ref object headers)
        {
            if (InvokeRequired && IsHandleCreated)
                BeginInvoke(new MethodInvoker(delegate { Go(url); }));
            else
                Go(url);
        }

        private void Go(string url)
        {
            // A local page's URL is reported in its canonical form, file:///path, as a browser does
            string path = Regex.Replace(url, "[?#][\\s\\S]*$", "");
            string canonical = url;
            if (path.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
            {
                path = "/" + path.Substring(5).TrimStart('/');
                canonical = "file://" + path + url.Substring(url.Length - Regex.Match(url, "[?#][\\s\\S]*$").Length);
            }
            DWebBrowserEvents2_BeforeNavigate2Event before = new DWebBrowserEvents2_BeforeNavigate2Event(canonical);
            if (BeforeNavigate2 != null)
                BeforeNavigate2(this, before);
            if (before.cancel)
                return;
            if (File.Exists(path))
                Show(File.ReadAllText(path));
            location = url;
            if (NavigateComplete2 != null)
                NavigateComplete2(this, new DWebBrowserEvents2_NavigateComplete2Event(url));
        }

        // The page's text, a LinkLabel a line, with its links; tags other than <A href> are dropped
        private void Show(string html)
        {
            html = Regex.Replace(Regex.Replace(html, "<HEAD>[\\s\\S]*?</HEAD>", "", RegexOptions.IgnoreCase), "\\s+", " ");
            html = Regex.Replace(html, "<(BR|HR|/P)[^>]*>", "\n", RegexOptions.IgnoreCase);
            Regex link = new Regex("<A[^>]*?href=\"([^\"]*)\"[^>]*>([\\s\\S]*?)</A>|<[^>]*>|&[#0-9a-z]+;", RegexOptions.IgnoreCase);
            SuspendLayout();
            while (Controls.Count > 0)
                Controls[0].Dispose();
            foreach (string line in html.Split('\n'))
            {
                System.Collections.ArrayList links = new System.Collections.ArrayList();
                string text = "";
                int at = 0;
                foreach (Match m in link.Matches(line))
                {
                    text += line.Substring(at, m.Index - at);
                    at = m.Index + m.Length;
                    if (m.Value.StartsWith("&"))
                        text += Decode(m.Value);
                    else if (m.Groups[1].Success)
                    {
                        // A line with more links goes on in another label
                        if (links.Count == LinksPerLabel)
                        {
                            AddLine(text, links);
                            links = new System.Collections.ArrayList();
                            text = "";
                        }
                        string label = Decode(Regex.Replace(m.Groups[2].ToString(), "<[^>]*>", ""));
                        links.Add(new LinkLabel.Link(text.Length, label.Length, m.Groups[1].ToString()));
                        text += label;
                    }
                }
                AddLine(text + line.Substring(at), links);
            }
            ResumeLayout();
        }

        private void AddLine(string text, System.Collections.ArrayList links)
        {
            LinkLabel page = new LinkLabel();
            page.AutoSize = true;
            page.MaximumSize = new System.Drawing.Size(Math.Max(ClientSize.Width - 24, 1), 0);
            page.Text = text;
            page.Links.Clear();
            foreach (LinkLabel.Link l in links)
                page.Links.Add(l);
            page.LinkClicked += Page_LinkClicked;
            Controls.Add(page);
        }

        private static string Decode(string s)
        {
            return s.Replace("&lt;", "<").Replace("&gt;", ">").Replace("&quot;", "\"").Replace("&#91;", "[").Replace("&#93;", "]").Replace("&amp;", "&");
        }

        private void Page_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            string href = e.Link.LinkData.ToString();
            string page = Regex.Replace(location, "[?#][\\s\\S]*$", "");
            if (href.IndexOf(':') < 0)
                href = page.Substring(0, page.LastIndexOf('/') + 1) + href;
            Go(href);
        }
    }
}
