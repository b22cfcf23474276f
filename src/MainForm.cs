/*
 * Builds a two-page Windows Forms teleprompter: a Studio page where the script, speed, text size,
 * mirror and voice options are set, and a Get Pro page that checks an email and key pair and
 * stores it in the current user's registry. Starting a roll hides both pages and places a
 * PrompterSurface in the shared content panel. While the prompting flag is set, navigation clicks
 * are ignored and ProcessCmdKey sends keys to the surface. Voice-follow starts only when its box
 * is ticked and IsPro finds a stored pair whose key matches an HMAC-derived value for that email.
 * Recognised speech moves a word index forward, and the surface scrolls to it on the UI thread.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;                 // registry
using System.Diagnostics;
using System.Speech.Recognition;       // optional "follow my voice" mode

// =====================================================================
//  PromptDeck — teleprompter that follows your voice
//  FREE: scroll speed, mirror mode, font size, keyboard control —
//        solid prompting forever, no tricks.
//  PRO:  VOICE-FOLLOW — the script scrolls as you speak (pause to
//        think, it waits; sort of thing $200 rigs brag about).
// =====================================================================

public class MainForm : Form
{
    const string LIC_SECRET = "LICENSE_SECRET_PLACEHOLDER";
    const string BUY_URL    = "https://shop.example/pro-key";
    /// <summary>
    /// Set from outside the form; when true, OnShown starts a roll on its own shortly after the
    /// window appears.
    /// </summary>
    public bool DemoMode;

    static readonly Color BG     = Color.FromArgb(16, 15, 13);
    static readonly Color PANEL  = Color.FromArgb(24, 23, 20);
    static readonly Color PANEL2 = Color.FromArgb(34, 32, 27);
    static readonly Color INK    = Color.FromArgb(235, 238, 245);
    static readonly Color DIM    = Color.FromArgb(150, 150, 148);
    static readonly Color ACCENT = Color.FromArgb(245, 197, 66);   // prompter gold
    static readonly Color ACCENT2= Color.FromArgb(250, 220, 130);
    static readonly Color WARN   = Color.FromArgb(250, 204, 21);  // yellow warning
    static readonly Color DANGER = Color.FromArgb(248, 113, 113);
    static readonly Color GOOD   = Color.FromArgb(52, 211, 153);

    /// <summary>
    /// Written with bare newlines; the Studio page swaps them for Environment.NewLine before
    /// showing it, since a multiline TextBox breaks lines on the platform line ending.
    /// </summary>
    const string SAMPLE_SCRIPT =
"Hey everyone — welcome back. Today we're doing something a little different.\n\n" +
"If you've ever filmed yourself reading a script off a sticky note taped to your monitor, " +
"you already know why teleprompters exist. The good ones cost hundreds of dollars. " +
"This one doesn't.\n\n" +
"Here's the trick: PromptDeck can listen to your voice and scroll the script as you speak. " +
"Pause to think, it pauses. Speed up, it follows. That's the feature that makes the expensive rigs jealous.\n\n" +
"Press Space to start rolling. Arrow keys control speed. R restarts. M mirrors the text for a glass rig. " +
"Escape brings you back here.\n\n" +
"Now — go film something good.";

    Label lblTrial = new Label();
    TextBox tbEmail = new TextBox(), tbKey = new TextBox();
    Label lblProStatus = new Label();
    Button btnActivate;

    // nav
    Panel nav = new Panel(), content = new Panel();
    Label lblPageTitle = new Label(), lblStatus = new Label();
    /// <summary>
    /// Indexes here match the pages and navBtns arrays: 0 is Studio and 1 is Get Pro. SelectPage,
    /// AddPage and the Pro redirects all rely on this order.
    /// </summary>
    readonly string[] PAGES = { "Studio", "Get Pro" };
    Button[] navBtns;
    Control[] pages = new Control[2];

    // studio controls
    TextBox tbScript = new TextBox();
    TrackBar tbSpeed = new TrackBar(), tbSize = new TrackBar();
    Label lblSpeed = new Label(), lblSize = new Label();
    CheckBox cbMirror = new CheckBox(), cbVoice = new CheckBox();
    Button btnRoll = new Button();
    Label lblKeys = new Label();

    /// <summary>
    /// One surface is reused for every roll; it is added to the content panel on start and removed
    /// on stop.
    /// </summary>
    PrompterSurface prompter = new PrompterSurface();
    SpeechRecognitionEngine rec;
    /// <summary>
    /// True from StartPrompting until StopPrompting; while set, nav and trial-badge clicks do
    /// nothing and ProcessCmdKey takes the prompter keys.
    /// </summary>
    bool prompting;
    /// <summary>
    /// Index of the next script word expected from speech; reset to 0 on each roll and moved
    /// forward by OnHeard.
    /// </summary>
    int voiceWord;

    public MainForm()
    {
        Text = "PromptDeck — teleprompter that follows your voice";
        ClientSize = new Size(1100, 720); MinimumSize = new Size(940, 580);
        BackColor = BG; ForeColor = INK; Font = new Font("Segoe UI", 9.5f);
        try { Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath); } catch { }
        StartPosition = FormStartPosition.CenterScreen;
        KeyPreview = true;

        // The builders run in this order because BuildHeader adds the content panel that AddPage
        // fills, and SelectPage needs navBtns and both pages to exist.
        BuildNav();
        BuildHeader();
        BuildStudioPage();
        BuildProPage();
        SelectPage(0);
    }

    // -------------------------------------------------- navigation shell
    void BuildNav()
    {
        nav.Dock = DockStyle.Left; nav.Width = 190; nav.BackColor = PANEL;
        Label logo = new Label { Text = "▶ PromptDeck", Font = new Font("Segoe UI", 14.5f, FontStyle.Bold),
            ForeColor = ACCENT, Dock = DockStyle.Top, Height = 64, TextAlign = ContentAlignment.MiddleCenter };
        nav.Controls.Add(logo);
        navBtns = new Button[PAGES.Length];
        // Runs backwards because Top-docked controls added later sit higher, so Studio ends up
        // above Get Pro.
        for (int i = PAGES.Length - 1; i >= 0; i--)
        {
            Button b = new Button { Text = "   " + PAGES[i], Dock = DockStyle.Top, Height = 46,
                FlatStyle = FlatStyle.Flat, TextAlign = ContentAlignment.MiddleLeft,
                ForeColor = DIM, BackColor = PANEL, Font = new Font("Segoe UI", 10f) };
            b.FlatAppearance.BorderSize = 0;
            // idx copies the loop variable so each handler keeps its own page number.
            int idx = i; b.Click += (s, e) => { if (!prompting) SelectPage(idx); };
            nav.Controls.Add(b); navBtns[i] = b;
        }
        Controls.Add(nav);
    }

    void BuildHeader()
    {
        Panel h = new Panel { Dock = DockStyle.Top, Height = 54, BackColor = PANEL };
        // Three columns: the page title sized to its text, the status line taking the remaining
        // width, and the trial badge fixed at 240 pixels.
        TableLayoutPanel row = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 3 };
        row.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
        row.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
        row.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 240f));
        lblPageTitle.Font = new Font("Segoe UI", 12f, FontStyle.Bold); lblPageTitle.Dock = DockStyle.Fill;
        lblPageTitle.TextAlign = ContentAlignment.MiddleLeft; lblPageTitle.Padding = new Padding(18, 0, 0, 0);
        lblStatus.Dock = DockStyle.Fill; lblStatus.TextAlign = ContentAlignment.MiddleLeft; lblStatus.ForeColor = DIM;
        lblTrial.Dock = DockStyle.Fill; lblTrial.TextAlign = ContentAlignment.MiddleRight; lblTrial.ForeColor = DIM;
        lblTrial.Cursor = Cursors.Hand; lblTrial.Padding = new Padding(0, 0, 16, 0);
        lblTrial.Click += (s, e) => { if (!prompting) SelectPage(1); };   // trial badge jumps to Get Pro
        row.Controls.Add(lblPageTitle, 0, 0); row.Controls.Add(lblStatus, 1, 0); row.Controls.Add(lblTrial, 2, 0);
        h.Controls.Add(row);
        Controls.Add(h);
        // The content panel is added after the nav and header and brought to the front, so its
        // Fill docking is laid out last and takes only the space they leave.
        content.Dock = DockStyle.Fill; Controls.Add(content);
        content.BringToFront();
    }

    void AddPage(int i, Control c)
    {
        c.Dock = DockStyle.Fill; c.Visible = false;
        content.Controls.Add(c); pages[i] = c;
    }

    /// <summary>
    /// Shows page i, hides every other non-null page and highlights the matching nav button; it
    /// assumes pages and navBtns have the same length as PAGES.
    /// </summary>
    void SelectPage(int i)
    {
        for (int k = 0; k < pages.Length; k++) { if (pages[k] != null) pages[k].Visible = (k == i);
            navBtns[k].BackColor = (k == i) ? PANEL2 : PANEL;
            navBtns[k].ForeColor = (k == i) ? ACCENT : DIM; }
        lblPageTitle.Text = PAGES[i];
    }

    // -------------------------------------------------- Studio page
    void BuildStudioPage()
    {
        Panel page = new Panel { BackColor = BG, Padding = new Padding(16) };
        // right column: roll settings
        Panel right = new Panel { Dock = DockStyle.Right, Width = 290, BackColor = PANEL, Padding = new Padding(16) };

        Label head = new Label { Text = "Roll settings", Font = new Font("Segoe UI", 12f, FontStyle.Bold),
            ForeColor = ACCENT2, Dock = DockStyle.Top, Height = 34 };
        Label l1 = new Label { Text = "Scroll speed", ForeColor = DIM, Dock = DockStyle.Top, Height = 24, Margin = new Padding(0, 14, 0, 0) };
        // Speed runs from 1 to 20, and the prompter speed is the value times 0.6. The default 8
        // gives 4.8 and the maximum 20 gives 12.
        tbSpeed.Dock = DockStyle.Top; tbSpeed.Minimum = 1; tbSpeed.Maximum = 20; tbSpeed.Value = 8; tbSpeed.TickFrequency = 5;
        tbSpeed.ValueChanged += (s, e) => { lblSpeed.Text = SpeedLabel(); prompter.Speed = tbSpeed.Value * 0.6f; };
        lblSpeed.Text = SpeedLabel(); lblSpeed.ForeColor = ACCENT2; lblSpeed.Dock = DockStyle.Top; lblSpeed.Height = 22;

        Label l2 = new Label { Text = "Text size", ForeColor = DIM, Dock = DockStyle.Top, Height = 24, Margin = new Padding(0, 10, 0, 0) };
        // Size steps are in points, from 18 to 64, and are passed straight to LoadScript when a
        // roll starts.
        tbSize.Dock = DockStyle.Top; tbSize.Minimum = 18; tbSize.Maximum = 64; tbSize.Value = 38; tbSize.TickFrequency = 8;
        tbSize.ValueChanged += (s, e) => { lblSize.Text = tbSize.Value + " pt"; };
        lblSize.Text = "38 pt"; lblSize.ForeColor = ACCENT2; lblSize.Dock = DockStyle.Top; lblSize.Height = 22;

        Label pad = new Label { Text = " ", Dock = DockStyle.Top, Height = 10 };
        cbMirror.Text = "Mirror text (glass rigs)"; cbMirror.ForeColor = INK; cbMirror.Dock = DockStyle.Top; cbMirror.Height = 28;
        cbVoice.Text = "🎙 Follow my voice  (Pro)"; cbVoice.ForeColor = INK; cbVoice.Dock = DockStyle.Top; cbVoice.Height = 28;
        // Unticking inside the handler fires it again, but with Checked false the test fails, so
        // it does not loop.
        cbVoice.CheckedChanged += (s, e) =>
        {
            if (cbVoice.Checked && !IsPro())
            {
                cbVoice.Checked = false;
                SelectPage(1);                         // bounce to Get Pro on click
                lblProStatus.Text = "Voice-follow is the Pro feature — it listens and scrolls as you speak.";
                lblProStatus.ForeColor = WARN;
            }
        };
        Label pad2 = new Label { Text = " ", Dock = DockStyle.Top, Height = 14 };
        btnRoll.Text = "▶  Start prompting"; btnRoll.Dock = DockStyle.Top; btnRoll.Height = 52;
        btnRoll.FlatStyle = FlatStyle.Flat; btnRoll.BackColor = ACCENT; btnRoll.ForeColor = Color.FromArgb(30, 22, 6);
        btnRoll.Font = new Font("Segoe UI", 12f, FontStyle.Bold); btnRoll.FlatAppearance.BorderSize = 0;
        btnRoll.Click += (s, e) => StartPrompting();
        lblKeys.Text = "Space pause · ←/→ speed · ↑/↓ size\nM mirror · V voice · R restart · Esc back";
        lblKeys.ForeColor = DIM; lblKeys.Dock = DockStyle.Bottom; lblKeys.Height = 60; lblKeys.Font = new Font("Segoe UI", 8.5f);

        // Controls are added bottom-up because, with Top docking, the last-added control ends up
        // highest. The heading added last sits at the top, and the key help docks to the bottom.
        right.Controls.Add(lblKeys); right.Controls.Add(btnRoll); right.Controls.Add(pad2);
        right.Controls.Add(cbVoice); right.Controls.Add(cbMirror); right.Controls.Add(pad);
        right.Controls.Add(lblSize); right.Controls.Add(tbSize); right.Controls.Add(l2);
        right.Controls.Add(lblSpeed); right.Controls.Add(tbSpeed); right.Controls.Add(l1);
        right.Controls.Add(head);

        // script panel
        Panel mid = new Panel { Dock = DockStyle.Fill, Padding = new Padding(0, 0, 16, 0) };
        Label lbl = new Label { Text = "Paste or type your script — it scrolls here while you record.", ForeColor = DIM,
            Dock = DockStyle.Top, Height = 30, Font = new Font("Segoe UI", 10f) };
        tbScript.Dock = DockStyle.Fill; tbScript.Multiline = true; tbScript.ScrollBars = ScrollBars.Vertical;
        tbScript.BackColor = PANEL2; tbScript.ForeColor = INK; tbScript.BorderStyle = BorderStyle.None;
        tbScript.Font = new Font("Segoe UI", 12f); tbScript.Text = SAMPLE_SCRIPT.Replace("\n", Environment.NewLine);
        mid.Controls.Add(tbScript); mid.Controls.Add(lbl);

        page.Controls.Add(mid); page.Controls.Add(right);
        AddPage(0, page);
    }

    /// <summary>
    /// Maps the speed slider to a name: 1–4 slow, 5–9 conversational, 10–14 brisk, 15–20
    /// auctioneer. The default 8 reads Conversational.
    /// </summary>
    string SpeedLabel()
    {
        int v = tbSpeed.Value;
        if (v <= 4) return "Slow & careful";
        if (v <= 9) return "Conversational";
        if (v <= 14) return "Brisk";
        return "Auctioneer";
    }

    /// <summary>
    /// Refuses an empty or whitespace-only script. It then makes sure the surface has a window
    /// handle, swaps the pages for it, and loads the script with the current size, mirror and
    /// speed. Only after that does it try the recogniser, so a microphone failure still leaves a
    /// manual roll.
    /// </summary>
    void StartPrompting()
    {
        string script = tbScript.Text;
        if (string.IsNullOrWhiteSpace(script)) { lblStatus.Text = "Type or paste a script first."; return; }
        // hand the whole content area over to the prompter
        if (!prompter.IsHandleCreated) prompter.CreateControl();
        pages[0].Visible = false;
        foreach (Control c in pages) if (c != null) c.Visible = false;
        prompter.Dock = DockStyle.Fill;
        if (!content.Controls.Contains(prompter)) content.Controls.Add(prompter);
        prompter.Visible = true; prompter.BringToFront();
        prompting = true;
        lblPageTitle.Text = "Rolling";

        prompter.LoadScript(script, tbSize.Value, cbMirror.Checked);
        prompter.Speed = tbSpeed.Value * 0.6f;
        prompter.Focus();

        // Any recogniser left from an earlier roll is torn down before a new one is made, and word
        // matching starts again from the first word.
        voiceWord = 0; StopVoice();
        if (cbVoice.Checked && IsPro())
        {
            try
            {
                // Any failure in opening the default microphone, loading dictation or starting
                // recognition lands in the catch below. Voice stays off for this roll, while the
                // timed scroll still starts.
                rec = new SpeechRecognitionEngine();
                rec.SetInputToDefaultAudioDevice();
                rec.LoadGrammar(new DictationGrammar());
                rec.SpeechRecognized += OnHeard;
                // Multiple mode keeps recognising phrase after phrase until it is cancelled in
                // StopVoice, and each phrase raises SpeechRecognized.
                rec.RecognizeAsync(RecognizeMode.Multiple);
                lblStatus.Text = "🎙 Listening — scroll follows your voice";
            }
            catch { lblStatus.Text = "Voice-follow needs a working microphone — scrolling manually."; }
        }
        else lblStatus.Text = "Space = pause · Esc = back";
        prompter.Start();
    }

    /// <summary>
    /// Passes each space-separated word of the recognised phrase to FindWord, starting at voiceWord
    /// with 40 as its third argument. On a hit the index moves to the word after it; on a miss it
    /// stays. For example, from voiceWord 10, hits at 12 and then 13 leave it at 14. The scroll is
    /// queued with BeginInvoke so the surface is only touched on the form's UI thread.
    /// </summary>
    void OnHeard(object s, SpeechRecognizedEventArgs e)
    {
        // Ignores speech that arrives before the surface has laid out a script.
        if (prompter.Lay == null) return;
        string heard = e.Result.Text;
        // match the spoken words against the script, forward from where we are
        foreach (string w in heard.Split(' '))
        {
            int hit = prompter.Lay.FindWord(voiceWord, w, 40);
            if (hit >= 0) voiceWord = hit + 1;
        }
        this.BeginInvoke(new Action(() => prompter.ScrollToWord(voiceWord)));
    }

    /// <summary>
    /// Cancels recognition, detaches OnHeard, then disposes and clears the engine. Exceptions are
    /// swallowed so they do not stop the caller, and with no engine it does nothing.
    /// </summary>
    void StopVoice()
    {
        try { if (rec != null) { rec.RecognizeAsyncCancel(); rec.SpeechRecognized -= OnHeard; rec.Dispose(); rec = null; } }
        catch { }
    }

    /// <summary>
    /// Voice is stopped before the surface. The surface then leaves the content panel and the
    /// Studio page is shown again, with settings and script text left as they were.
    /// </summary>
    void StopPrompting()
    {
        StopVoice(); prompter.Stop(); prompting = false;
        content.Controls.Remove(prompter); prompter.Visible = false;
        SelectPage(0); lblStatus.Text = "Back in Studio — edit the script or roll again.";
    }

    // -------------------------------------------------- keys
    protected override bool ProcessCmdKey(ref Message msg, Keys k)
    {
        // Runs ahead of the focused control, and only during a roll. Each handled key returns true
        // so it goes no further; any other key, or any key outside a roll, falls to the base
        // handling.
        if (prompting)
        {
            switch (k)
            {
                case Keys.Escape: StopPrompting(); return true;
                case Keys.Space:  prompter.TogglePause(); return true;
                case Keys.R:      prompter.Restart(); return true;
                // The checkbox follows the surface so the next roll starts with the same mirror
                // setting.
                case Keys.M:      prompter.Mirror = !prompter.Mirror; cbMirror.Checked = prompter.Mirror; return true;
                // Voice is switched through the box and its Pro check, after the roll ends as on
                // Esc; with Pro the roll starts again, and StartPrompting starts the recogniser.
                case Keys.V:      StopPrompting(); cbVoice.Checked = !cbVoice.Checked; if (IsPro()) StartPrompting(); return true;
                // Setting the slider also fires its ValueChanged handler, which sets the same
                // speed. The step is 1 and the value is clamped to 1..20.
                case Keys.Left:   tbSpeed.Value = Math.Max(tbSpeed.Minimum, tbSpeed.Value - 1); prompter.Speed = tbSpeed.Value * 0.6f; return true;
                case Keys.Right:  tbSpeed.Value = Math.Min(tbSpeed.Maximum, tbSpeed.Value + 1); prompter.Speed = tbSpeed.Value * 0.6f; return true;
                // Size moves in steps of 4 clamped to 18..64, so 62 goes to 64. The script is
                // reloaded from the editor at the new size, keeping the current mirror setting.
                case Keys.Up:     tbSize.Value = Math.Min(tbSize.Maximum, tbSize.Value + 4); prompter.LoadScript(tbScript.Text, tbSize.Value, prompter.Mirror); return true;
                case Keys.Down:   tbSize.Value = Math.Max(tbSize.Minimum, tbSize.Value - 4); prompter.LoadScript(tbScript.Text, tbSize.Value, prompter.Mirror); return true;
            }
        }
        return base.ProcessCmdKey(ref msg, k);
    }

    /// <summary>
    /// The trial badge and Pro page state are refreshed once the form is shown, reading the
    /// registry through IsPro.
    /// </summary>
    protected override void OnShown(EventArgs e)
    {
        base.OnShown(e);
        RefreshTrialUI();
        if (DemoMode)
        {
            // One-shot timer: it stops itself on the first tick, 800 ms after showing, then starts
            // a roll.
            Timer t = new Timer { Interval = 800 };
            t.Tick += (s, ev) => { t.Stop(); StartPrompting(); };
            t.Start();
        }
    }

    // ============================= Get Pro page =============================
    void BuildProPage()
    {
        Panel page = new Panel { BackColor = BG, Padding = new Padding(30) };
        Label h = new Label { Text = "PromptDeck Pro — $9.99 once, yours forever",
            Font = new Font("Segoe UI", 16f, FontStyle.Bold), ForeColor = INK, Dock = DockStyle.Top, Height = 50 };
        Label body = new Label
        {
            Text =
"Free prompts forever — speed control, mirror mode, text sizing,\n" +
"full keyboard control. It never expires.\n\n" +
"Pro adds the feature the $200 rigs brag about:\n\n" +
"   🎙  VOICE-FOLLOW — the script scrolls as you speak.\n" +
"        Pause to think, it waits. Speed up, it keeps up.\n\n" +
"No subscription. No account. The key works offline on this PC.",
            ForeColor = DIM, Dock = DockStyle.Top, Height = 185, Font = new Font("Segoe UI", 10.5f)
        };
        Button buy = new Button { Text = "Buy a Pro key — $9.99", Width = 220, Height = 40, FlatStyle = FlatStyle.Flat,
            BackColor = ACCENT, ForeColor = Color.FromArgb(30, 22, 6), Font = new Font("Segoe UI", 10f, FontStyle.Bold),
            Dock = DockStyle.Top };
        buy.FlatAppearance.BorderSize = 0;
        // Opens the purchase page through the shell; any failure to launch is ignored.
        buy.Click += (s, e) => { try { Process.Start(BUY_URL); } catch { } };
        Panel sp = new Panel { Dock = DockStyle.Top, Height = 24 };
        tbEmail.BackColor = PANEL2; tbEmail.ForeColor = INK; tbEmail.BorderStyle = BorderStyle.FixedSingle;
        tbKey.BackColor = PANEL2; tbKey.ForeColor = INK; tbKey.BorderStyle = BorderStyle.FixedSingle;
        tbEmail.Dock = DockStyle.Fill; tbKey.Dock = DockStyle.Fill;
        tbEmail.Font = new Font("Segoe UI", 10f); tbKey.Font = new Font("Segoe UI", 10f);
        btnActivate = new Button { Text = "Activate", Dock = DockStyle.Fill, FlatStyle = FlatStyle.Flat,
            BackColor = ACCENT, ForeColor = Color.FromArgb(30, 22, 6), Font = new Font("Segoe UI", 9.5f, FontStyle.Bold) };
        btnActivate.FlatAppearance.BorderSize = 0;
        btnActivate.Click += (s, e) => ActivatePro();
        // Two columns, labels at 110 pixels and inputs filling the rest; the empty label in row 2
        // keeps Activate under the input column.
        TableLayoutPanel grid = new TableLayoutPanel { Dock = DockStyle.Top, Height = 130, ColumnCount = 2, Width = 560 };
        grid.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 110f));
        grid.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
        Label le = new Label { Text = "Email", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, ForeColor = DIM };
        Label lk = new Label { Text = "License key", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, ForeColor = DIM };
        grid.Controls.Add(le, 0, 0); grid.Controls.Add(tbEmail, 1, 0);
        grid.Controls.Add(lk, 0, 1); grid.Controls.Add(tbKey, 1, 1);
        grid.Controls.Add(new Label(), 0, 2); grid.Controls.Add(btnActivate, 1, 2);
        lblProStatus.Dock = DockStyle.Top; lblProStatus.Height = 40; lblProStatus.ForeColor = DIM; lblProStatus.Font = new Font("Segoe UI", 9.5f);
        // Added in reverse of the visual order because Top-docked controls added later sit higher,
        // so the heading appears first and the status line last.
        page.Controls.Add(lblProStatus); page.Controls.Add(grid); page.Controls.Add(sp); page.Controls.Add(buy); page.Controls.Add(body); page.Controls.Add(h);
        AddPage(1, page);
    }

    /// <summary>
    /// Reads the email and key stored under HKCU Software\PromptDeck on every call. Both values
    /// must be present as strings and pass CheckKey, and any registry or key error counts as not
    /// Pro.
    /// </summary>
    bool IsPro()
    {
        try { using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(@"Software\PromptDeck")) {
            string em = rk == null ? null : rk.GetValue("em") as string, ky = rk == null ? null : rk.GetValue("ky") as string;
            return em != null && ky != null && CheckKey(em, ky); } } catch { return false; }
    }
    /// <summary>
    /// Derives the key for an email. The trimmed, lower-cased email plus a fixed suffix goes
    /// through HMAC-SHA256 keyed with LIC_SECRET. The first 60 bits of the MAC are read 5 bits at a
    /// time into a 32-symbol alphabet, giving 12 characters shown as PDK-XXXX-XXXX-XXXX. Because
    /// the email is normalised, its case and surrounding spaces do not change the key.
    /// </summary>
    static string ExpectedKey(string email)
    {
        using (HMACSHA256 h = new HMACSHA256(Encoding.UTF8.GetBytes(LIC_SECRET)))
        {
            byte[] mac = h.ComputeHash(Encoding.UTF8.GetBytes(email.Trim().ToLowerInvariant() + "|pdk1"));
            StringBuilder b = new StringBuilder(); int buf = 0, bits = 0;
            foreach (byte x in mac)
            {
                // buf takes one byte at a time, and bits counts how many unread bits it holds;
                // each 5-bit group is taken from the top of those. After the first byte bits is 8,
                // one symbol is read and 3 bits remain; the second byte makes 11, and two symbols
                // leave 1. Bits pushed out past the top of the int are never read, since the shift
                // and mask only reach the newest 12 bits.
                buf = (buf << 8) | x; bits += 8;
                while (bits >= 5 && b.Length < 12) { bits -= 5; b.Append("ABCDEFGHJKLMNPQRSTUVWXYZ23456789"[(buf >> bits) & 31]); }
                // Twelve symbols need 60 bits, so the loop stops after the eighth byte of the
                // 32-byte MAC.
                if (b.Length >= 12) break;
            }
            string s = b.ToString(0, 12);
            return "PDK-" + s.Substring(0, 4) + "-" + s.Substring(4, 4) + "-" + s.Substring(8, 4);
        }
    }
    /// <summary>
    /// The entered key is trimmed, upper-cased and compared case-insensitively, so case and outer
    /// spaces are ignored, but the PDK- prefix and dashes must be typed. A null key becomes empty
    /// and fails.
    /// </summary>
    static bool CheckKey(string email, string key)
    {
        return string.Equals(ExpectedKey(email), (key ?? "").Trim().ToUpperInvariant(), StringComparison.OrdinalIgnoreCase);
    }
    /// <summary>
    /// Requires both fields and checks the pair before writing anything, then stores the email
    /// lower-cased and the key upper-cased. Registry write errors are swallowed.
    /// </summary>
    void ActivatePro()
    {
        string em = (tbEmail.Text ?? "").Trim(), ky = (tbKey.Text ?? "").Trim();
        if (em.Length == 0 || ky.Length == 0) { lblProStatus.Text = "Enter the email you used at checkout and the key."; lblProStatus.ForeColor = WARN; return; }
        if (!CheckKey(em, ky)) { lblProStatus.Text = "That key doesn't match this email — double-check for typos (the key looks like PDK-XXXX-XXXX-XXXX)."; lblProStatus.ForeColor = DANGER; return; }
        try { using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(@"Software\PromptDeck")) { rk.SetValue("em", em.ToLowerInvariant()); rk.SetValue("ky", ky.ToUpperInvariant()); } } catch { }
        RefreshTrialUI();
        lblProStatus.Text = "Pro activated — voice-follow unlocked. Happy recording!"; lblProStatus.ForeColor = ACCENT;
    }
    /// <summary>
    /// In the Pro case the badge and Pro page show the active state, and the email, key and
    /// Activate controls are disabled. Otherwise only the badge text and colour are set, leaving
    /// the Pro page as it is.
    /// </summary>
    void RefreshTrialUI()
    {
        if (IsPro()) { lblTrial.Text = "⭐  Pro"; lblTrial.ForeColor = ACCENT;
            lblProStatus.Text = "Pro is active on this PC — thank you!"; lblProStatus.ForeColor = ACCENT;
            tbEmail.Enabled = tbKey.Enabled = btnActivate.Enabled = false; return; }
        lblTrial.Text = "Free — Pro follows your voice"; lblTrial.ForeColor = DIM;
    }
}
