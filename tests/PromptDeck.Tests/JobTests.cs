/*
 * Each test opens a live MainForm through UI, drives it by its controls, ProcessCmdKey and a
 * pumped message loop, and checks the visible outcome by reading private fields by name: page
 * title, labels, slider values and the prompter's state. The tests cover the studio page, rolling,
 * the Get Pro page, voice-follow refusal, demo mode and the self-test entry point. Assertions
 * compare exact label strings, so any wording change in MainForm has to be made here too.
 */
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

// One test a job of shared/PROJECT.md, through a shown MainForm.
public class JobTests
{
    /// <summary>
    /// Shown on the Get Pro page whenever voice-follow is asked for without Pro, whether by the
    /// checkbox or by the V key.
    /// </summary>
    const string NeedsPro = "Voice-follow is the Pro feature — it listens and scrolls as you speak.";

    [Fact]
    public void Start_OpensStudioWithSampleScriptAndFreeBadge()
    {
        using (MainForm f = UI.Open())
        {
            Assert.Equal("Studio", UI.Title(f));
            Assert.StartsWith("Hey everyone — welcome back.", UI.Get<TextBox>(f, "tbScript").Text);
            Assert.Equal("Free — Pro follows your voice", UI.Get<Label>(f, "lblTrial").Text);
        }
    }

    [Fact]
    public void Navigate_ButtonsAndBadgeSwitchPagesButNotWhileRolling()
    {
        using (MainForm f = UI.Open())
        {
            UI.Find<Button>(f, "Get Pro").PerformClick();
            Assert.Equal("Get Pro", UI.Title(f));
            UI.Find<Button>(f, "Studio").PerformClick();
            Assert.Equal("Studio", UI.Title(f));
            UI.Click(UI.Get<Label>(f, "lblTrial"));
            Assert.Equal("Get Pro", UI.Title(f));

            // While rolling, both the Get Pro button and the badge are ignored, so the title stays
            // on Rolling.
            UI.Find<Button>(f, "Studio").PerformClick();
            UI.Find<Button>(f, "Start prompting").PerformClick();
            UI.Find<Button>(f, "Get Pro").PerformClick();
            UI.Click(UI.Get<Label>(f, "lblTrial"));
            Assert.Equal("Rolling", UI.Title(f));
        }
    }

    [Fact]
    public void RollSettings_LabelsFollowTheSliders()
    {
        using (MainForm f = UI.Open())
        {
            TrackBar speed = UI.Get<TrackBar>(f, "tbSpeed"), size = UI.Get<TrackBar>(f, "tbSize");
            Label speedLabel = UI.Get<Label>(f, "lblSpeed");
            // Band edges are checked on both sides: 4 is the last Slow & careful value, 5 to 9 are
            // Conversational, 10 to 14 Brisk, and 15 or more Auctioneer.
            var bands = new[] { (4, "Slow & careful"), (5, "Conversational"), (9, "Conversational"),
                                (10, "Brisk"), (14, "Brisk"), (15, "Auctioneer") };
            foreach (var (value, text) in bands) { speed.Value = value; Assert.Equal(text, speedLabel.Text); }
            size.Value = 50;
            Assert.Equal("50 pt", UI.Get<Label>(f, "lblSize").Text);
        }
    }

    [Fact]
    public void StartPrompting_RefusesBlankRollsTheScriptAndPausesAtTheEnd()
    {
        using (MainForm f = UI.Open())
        {
            TextBox script = UI.Get<TextBox>(f, "tbScript");
            Button roll = UI.Find<Button>(f, "Start prompting");
            string sample = script.Text;
            // Only spaces and line breaks, so the refusal is for a script with no visible words,
            // not only an empty one.
            script.Text = "  \r\n \r\n";
            roll.PerformClick();
            Assert.Equal("Type or paste a script first.", UI.Get<Label>(f, "lblStatus").Text);
            Assert.Equal("Studio", UI.Title(f));

            script.Text = sample;
            UI.Find<CheckBox>(f, "Mirror text").Checked = true;
            UI.Get<TrackBar>(f, "tbSize").Value = 30;
            roll.PerformClick();
            PrompterSurface p = UI.Get<PrompterSurface>(f, "prompter");
            Assert.Equal("Rolling", UI.Title(f));
            Assert.True(p.Mirror);
            // The prompter takes its font size straight from the size slider, so 30 on tbSize
            // gives a 30 pt drawFont.
            Assert.Equal(30f, UI.Get<Font>(p, "drawFont").Size);
            Assert.Contains("teleprompters", p.Lay.Words);
            float start = UI.Get<float>(p, "offset");
            // The offset grows only while the message loop runs, so the test pumps until the roll
            // has moved past where it started.
            Assert.True(UI.PumpUntil(() => UI.Get<float>(p, "offset") > start));

            UI.Key(f, Keys.Escape);
            script.Text = "Short.";
            UI.Get<TrackBar>(f, "tbSpeed").Value = 20;
            roll.PerformClick();
            // A one-word script at top speed reaches its end quickly, and the prompter then pauses
            // by itself instead of stopping the roll.
            Assert.True(UI.PumpUntil(() => p.Paused, 4000));
        }
    }

    [Fact]
    public void KeysWhileRolling_DriveThePrompterAndEscReturns()
    {
        using (MainForm f = UI.Open())
        {
            TrackBar speed = UI.Get<TrackBar>(f, "tbSpeed"), size = UI.Get<TrackBar>(f, "tbSize");
            CheckBox mirror = UI.Find<CheckBox>(f, "Mirror text");
            // ProcessCmdKey returns false outside a roll, so Space goes on to the focused script
            // box.
            Assert.False(UI.Key(f, Keys.Space));   // outside a roll it reaches the script box

            UI.Find<Button>(f, "Start prompting").PerformClick();
            PrompterSurface p = UI.Get<PrompterSurface>(f, "prompter");
            UI.Key(f, Keys.Space);
            Assert.True(p.Paused);
            UI.Key(f, Keys.Space);
            Assert.False(p.Paused);

            speed.Value = 2; UI.Key(f, Keys.Left); UI.Key(f, Keys.Left);
            // Speed is the slider value times 0.6, and Left stops at 1: from 2 the first press
            // gives 1 and the second stays there, so Speed is 0.6.
            Assert.Equal(1, speed.Value); Assert.Equal(0.6f, p.Speed);
            speed.Value = 19; UI.Key(f, Keys.Right); UI.Key(f, Keys.Right);
            // Right stops at 20: from 19 the two presses give 20 then 20, and Speed is 20 × 0.6 =
            // 12.
            Assert.Equal(20, speed.Value); Assert.Equal(12f, p.Speed);

            ScriptLayout before = p.Lay;
            // Size steps by 2, so one Up from the opening size lands on 42, and the layout is
            // rebuilt for the new font.
            UI.Key(f, Keys.Up);
            Assert.Equal(42, size.Value); Assert.Equal(42f, UI.Get<Font>(p, "drawFont").Size);
            Assert.NotSame(before, p.Lay);
            // Up stops at 64: from 62 the presses give 64 then 64.
            size.Value = 62; UI.Key(f, Keys.Up); UI.Key(f, Keys.Up);
            Assert.Equal(64, size.Value);
            // From 22 two Down presses give 20 then 18, and the font follows.
            size.Value = 22; UI.Key(f, Keys.Down); UI.Key(f, Keys.Down);
            Assert.Equal(18, size.Value); Assert.Equal(18f, UI.Get<Font>(p, "drawFont").Size);

            // M toggles mirroring on the prompter and keeps the studio checkbox in step with it.
            UI.Key(f, Keys.M);
            Assert.True(p.Mirror); Assert.True(mirror.Checked);
            UI.Key(f, Keys.M);
            Assert.False(p.Mirror); Assert.False(mirror.Checked);

            float top = UI.Get<float>(p, "offset");
            Assert.True(UI.PumpUntil(() => UI.Get<float>(p, "offset") > top));
            UI.Key(f, Keys.R);
            // R puts the offset back to the value read before pumping.
            Assert.Equal(top, UI.Get<float>(p, "offset"));

            UI.Key(f, Keys.Escape);
            Assert.Equal("Studio", UI.Title(f));
            Assert.Equal("Back in Studio — edit the script or roll again.", UI.Get<Label>(f, "lblStatus").Text);
        }
    }

    [Fact]
    public void VoiceFollowWithoutPro_IsRefusedAndRollsWithNoRecogniser()
    {
        using (MainForm f = UI.Open())
        {
            CheckBox voice = UI.Find<CheckBox>(f, "Follow my voice");
            voice.Checked = true;
            Assert.False(voice.Checked);
            Assert.Equal("Get Pro", UI.Title(f));
            Assert.Equal(NeedsPro, UI.Get<Label>(f, "lblProStatus").Text);

            UI.Find<Button>(f, "Studio").PerformClick();
            UI.Find<Button>(f, "Start prompting").PerformClick();
            Assert.Equal("Rolling", UI.Title(f));
            // Starting the roll with voice-follow refused creates no recogniser, so the rec field
            // stays null.
            Assert.Null(UI.Get<object>(f, "rec"));
        }
    }

    [Fact]
    public void VKeyWithoutPro_EndsTheRollAndOpensGetPro()
    {
        using (MainForm f = UI.Open())
        {
            UI.Find<Button>(f, "Start prompting").PerformClick();
            // True means MainForm handled V itself rather than passing it on.
            Assert.True(UI.Key(f, Keys.V));
            Assert.False(UI.Find<CheckBox>(f, "Follow my voice").Checked);
            Assert.Equal("Get Pro", UI.Title(f));
            Assert.Equal(NeedsPro, UI.Get<Label>(f, "lblProStatus").Text);
            // The roll is ended as well as the page changed: prompting is cleared and the prompter
            // is hidden.
            Assert.False(UI.Get<bool>(f, "prompting"));
            Assert.False(UI.Get<PrompterSurface>(f, "prompter").Visible);
        }
    }

    [Fact]
    public void GetPro_RefusesEmptyFieldsAndWrongKeysAndStaysFree()
    {
        using (MainForm f = UI.Open())
        {
            UI.Find<Button>(f, "Get Pro").PerformClick();
            Button activate = UI.Find<Button>(f, "Activate");
            Label status = UI.Get<Label>(f, "lblProStatus");
            UI.Get<TextBox>(f, "tbEmail").Text = "me@example.com";
            // With the key left empty, activation stops at the missing-field message.
            activate.PerformClick();
            Assert.Equal("Enter the email you used at checkout and the key.", status.Text);
            UI.Get<TextBox>(f, "tbKey").Text = "PDK-AAAA-BBBB-CCCC";
            activate.PerformClick();
            Assert.StartsWith("That key doesn't match this email — ", status.Text);
            Assert.Equal("Free — Pro follows your voice", UI.Get<Label>(f, "lblTrial").Text);
            // A failed activation writes nothing under the current user's registry key for the
            // app.
            Assert.Null(Registry.CurrentUser.OpenSubKey(@"Software\PromptDeck"));
        }
    }

    [Fact]
    public void Demo_RollsByItselfAfterShowing()
    {
        using (MainForm f = UI.Open(demo: true))
        {
            Assert.Equal("Studio", UI.Title(f));
            // In demo mode the form starts on Studio and starts the roll by itself within 3
            // seconds of showing.
            Assert.True(UI.PumpUntil(() => UI.Title(f) == "Rolling", 3000));
        }
    }

    [Fact]
    public void SelfTest_ReturnsZero()
    {
        // The entry point is invoked with -selftest and no form is shown; it must return the int
        // 0.
        object rc = typeof(MainForm).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "-selftest" } });
        Assert.Equal(0, rc);
    }
}
