/*
 * A teleprompter control that scrolls a laid-out script upward, either at a fixed step per timer
 * tick or by easing toward a word position set through ScrollToWord. LoadScript must run before
 * anything is drawn. It builds the ScriptLayout with a bold font at 62% of the control width, or
 * at least 200 px. Start then runs a 16 ms timer whose Step moves offset and repaints. OnPaint
 * draws only the lines in view, fading them near the edges and dimming those away from the marker
 * band, then draws arrows, guides, gradient fades and status text on top.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

public class PrompterSurface : Control {
    static readonly Color BG2 = Color.FromArgb(10,10,9);
    static readonly Color GOLD = Color.FromArgb(245,197,66);
    static readonly Color TEXT = Color.FromArgb(245,244,240);

    public ScriptLayout Lay;
    public bool Mirror = false;
    public bool Paused { get; private set; }
    public float Speed = 5f;
    float offset = 0;            // current top offset (px) of content
    float targetOffset = 0;      // voice-follow target
    bool voiceFollow = false;
    bool running = false;
    Timer tick;
    Font drawFont;
    string rawScript;

    public PrompterSurface() {
        DoubleBuffered = true;
        BackColor = BG2;
        // A 16 ms interval gives roughly 60 ticks a second, so a Speed of 5 scrolls about 300 px
        // per second.
        tick = new Timer(){ Interval=16 };
        tick.Tick += delegate { Step(); };
    }

    public void LoadScript(string script, int ptSize, bool mirror){
        rawScript = script; Mirror = mirror;
        if (drawFont!=null) drawFont.Dispose();
        drawFont = new Font("Segoe UI", ptSize, FontStyle.Bold);
        using (Graphics g = CreateGraphics()) {
            Lay = ScriptLayout.Build(script, drawFont, Math.Max(200, Width*0.62f), g);
        }
        Invalidate();
    }
    /// <summary>
    /// A negative offset of 35% of the height puts the first line that far below the top, just
    /// short of the marker band at 38%.
    /// </summary>
    public void Start(){ running=true; Paused=false; offset = -Height*0.35f; targetOffset=offset; tick.Start(); }
    public void Stop(){ running=false; tick.Stop(); voiceFollow=false; }
    public void TogglePause(){ Paused=!Paused; Invalidate(); }
    public void Restart(){ offset=-Height*0.35f; targetOffset=offset; Paused=false; }
    /// <summary>
    /// Subtracting 38% of the height makes the word's line sit on the marker band once offset
    /// reaches the target. voiceFollow stays on until Stop, so fixed-speed scrolling is replaced
    /// from here on.
    /// </summary>
    public void ScrollToWord(int wi){ if (Lay==null) return; voiceFollow=true; targetOffset = Lay.YForWord(wi) - Height*0.38f; }
    // gentle smooth approach for voice follow
    void Step(){
        if (Lay==null || Paused) return;
        if (voiceFollow) {
            // Each tick closes 8% of the remaining gap, so a 100 px gap becomes 92, then about
            // 84.6. Movement stops once the gap is within 0.5 px.
            float diff = targetOffset - offset;
            if (Math.Abs(diff)>0.5f) offset += diff*0.08f;
        } else {
            offset += Speed;
            // Auto-scroll pauses itself once the content has moved 20% of the height past its last
            // line.
            if (offset > Lay.TotalHeight + Height*0.2f) { Paused=true; }
        }
        Invalidate();
    }
    protected override void OnPaint(PaintEventArgs e){
        Graphics g = e.Graphics;
        g.SmoothingMode = SmoothingMode.AntiAlias;
        g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
        g.Clear(BG2);
        if (Lay==null) return;
        int W = Width, H = Height;
        float cx = W/2f;
        float textW = Math.Max(200f, W*0.62f);
        float markerY = H*0.38f; // teleprompter highlight band center

        // draw lines
        GraphicsState st = g.Save();
        if (Mirror) { g.TranslateTransform(W,0); g.ScaleTransform(-1,1);} // mirror horizontally
        using (StringFormat sf = new StringFormat(){ Alignment=StringAlignment.Center}) {
            // determine visible range
            int first = Math.Max(0, (int)(offset/Lay.LineHeight) - 1);
            int lastIdx = Math.Min(Lay.Lines.Count-1, (int)((offset+H)/Lay.LineHeight) + 1);
            for (int li=first; li<=lastIdx; li++){
                float y = li*Lay.LineHeight - offset;
                float alpha = 1f;
                // fade near edges: near top/bottom of screen use ramp
                float edgeDist = Math.Min(y, H - y);
                // A line at y = 45 gets alpha 0.5. Lines above the top edge get 0 and are skipped
                // below.
                if (edgeDist < 90) alpha = Math.Max(0, edgeDist/90f);
                // line nearest the marker band gets more weight
                float d = Math.Abs(y - markerY);
                // Lines within 1.5 line heights of the marker band draw fully opaque, and all
                // others at 78%.
                float near = (d < Lay.LineHeight*1.5f) ? 1f : 0.78f;
                int a = (int)(255 * alpha * near);
                if (a < 8) continue;
                using (SolidBrush lb = new SolidBrush(Color.FromArgb(a, TEXT))) {
                    g.DrawString(Lay.Lines[li], drawFont, lb, new RectangleF(cx - textW/2f, y, textW, Lay.LineHeight), sf);
                }
            }
        }
        // Restoring here undoes the mirror transform, so everything drawn after this point is not
        // flipped.
        g.Restore(st);

        // marker arrows (drawn un-mirrored so arrows stay sensible)
        using (Pen gp = new Pen(GOLD, 3f)) {
            gp.CustomStartCap = new AdjustableArrowCap(6,8);
            g.DrawLine(gp, 26, markerY, 64, markerY);
            using (Pen gp2 = new Pen(GOLD,3f){ CustomEndCap=new AdjustableArrowCap(6,8) })
                g.DrawLine(gp2, W-64, markerY, W-26, markerY);
        }
        using (Pen guide = new Pen(Color.FromArgb(50,60,55,48),1f)) {
            g.DrawLine(guide, cx-textW/2f-24, 0, cx-textW/2f-24, H);
            g.DrawLine(guide, cx+textW/2f+24, 0, cx+textW/2f+24, H);
        }
        // edge fades
        using (LinearGradientBrush lb1 = new LinearGradientBrush(new Rectangle(0,0,W,110), BG2, Color.FromArgb(0,BG2), 90f)) {
            g.FillRectangle(lb1, new Rectangle(0,0,W,110));
        }
        using (LinearGradientBrush lb2 = new LinearGradientBrush(new Rectangle(0,H-110,W,110), Color.FromArgb(0,BG2), BG2, 90f)) {
            g.FillRectangle(lb2, new Rectangle(0,H-110,W,110));
        }
        // pause banner
        if (Paused) {
            using (Font small = new Font("Segoe UI",16,FontStyle.Bold))
            using (StringFormat sf = new StringFormat{Alignment=StringAlignment.Center}) {
                using (SolidBrush gb = new SolidBrush(GOLD)) g.DrawString("‖  PAUSED — Space resumes", small, gb, new RectangleF(0,20,W,40), sf);
            }
        }
        // The label is drawn after the transform is restored, so it reads normally in the
        // bottom-left corner.
        if (Mirror) using (Font t=new Font("Segoe UI",9)) using (SolidBrush b=new SolidBrush(Color.FromArgb(120,TEXT))) g.DrawString("MIRRORED", t, b, 12, H-24);
    }
}
