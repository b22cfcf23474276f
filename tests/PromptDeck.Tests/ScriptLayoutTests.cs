/*
 * Tests ScriptLayout.Build on its own, measuring with a Graphics from a small bitmap, for
 * wrapping, blank paragraphs, word positions and forward word search.
 */
using System.Drawing;
using System.Linq;
using Xunit;

// The rules of ScriptLayout that rolling and voice-follow rest on.
public class ScriptLayoutTests
{
    /// <summary>
    /// The bitmap only backs a Graphics for measuring text; it is never drawn on.
    /// </summary>
    static readonly Graphics g = Graphics.FromImage(new Bitmap(10, 10));
    static readonly Font font = new Font("Segoe UI", 20);

    static ScriptLayout Build(string script, float width)
    {
        return ScriptLayout.Build(script, font, width, g);
    }

    [Fact]
    public void Wrapping_BreaksOnlyAfterAWordAndKeepsLinesWithinTheWidth()
    {
        ScriptLayout l = Build("go on Incomprehensibilities now and then we go on again", 150);
        Assert.Contains("Incomprehensibilities", l.Lines);
        Assert.True(g.MeasureString("Incomprehensibilities", font).Width > 150);
        // A word wider than the width still gets a line of its own, while every line that holds
        // more than one word fits within 150.
        Assert.All(l.Lines.Where(s => s.Contains(" ")), s => Assert.True(g.MeasureString(s, font).Width <= 150));
        Assert.Equal(10, l.Words.Count);
    }

    [Fact]
    public void BlankParagraph_KeepsALineAndYForWordPassesOverIt()
    {
        ScriptLayout l = Build("one\r\n\r\ntwo", 400);
        Assert.Equal(new[] { "one", "", "two" }, l.Lines);
        Assert.Equal(new[] { "one", "two" }, l.Words);
        Assert.Equal(3 * l.LineHeight, l.TotalHeight);
        Assert.Equal(0f, l.YForWord(0));
        // Word 1, two, sits on the third line, so its y is 2 × LineHeight; the blank line counts
        // toward height but holds no word.
        Assert.Equal(2 * l.LineHeight, l.YForWord(1));
    }

    [Fact]
    public void FindWord_SearchesForwardWithinTheLookaheadAndSkipsShortWords()
    {
        ScriptLayout l = Build("The cat sat on a mat, the end.", 400);
        // Words are The0 cat1 sat2 on3 a4 mat,5 the6 end.7; from index 1 the match is
        // case-insensitive, giving the at 6.
        Assert.Equal(6, l.FindWord(1, "THE", 10));
        // Punctuation is ignored on both sides, so mat! matches mat, at 5.
        Assert.Equal(5, l.FindWord(0, "mat!", 10));
        // A lookahead of 5 from index 0 stops short of mat at 5.
        Assert.Equal(-1, l.FindWord(0, "mat", 5));
        Assert.Equal(-1, l.FindWord(0, "a", 10));
    }
}
