/*
 * Draws one chart in a control: a normal, beta, PERT, triangular or uniform shape, a scatter of
 * two paired data sets with their correlation, or a ten-bucket histogram with optional cumulative
 * and bucket curves. The public Draw methods store their inputs in shared fields, fall back to
 * chart type None when the inputs cannot be drawn, then call Draw and Invalidate. Draw clears an
 * off-screen buffer and runs the renderer for the chart type; painting only copies that buffer
 * out, and a resize rebuilds it. Pen, brushes, font and flags are shared by all renderers, edited
 * in a dialog or saved as one pipe-separated string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;                      // For clipboard handling dll

namespace SelleVel
{
    /// <summary>
    /// All chart drawing targets the back buffer m_graphics rather than the paint event's surface,
    /// so a repaint never has to recompute a chart.
    /// </summary>
    public class RAMPChartCtl : System.Windows.Forms.Control
    {
        /// <summary>
        /// Default colours for the curve outline, area fill and text. The fill shares the outline's
        /// RGB at alpha 64, so filled areas stay see-through under the opaque outline and over the
        /// gridlines drawn before them.
        /// </summary>
        public static Color clrFillDefault = Color.FromArgb(64, 51, 102, 170);
        public static Color clrPenDefault = Color.FromArgb(255, 51, 102, 170);
        public static Color clrTextDefault = Color.FromArgb(255, 80, 80, 80);
        /// <summary>
        /// Default font size and family. The control's own font uses them in pixel units, while the
        /// empty-chart message builds its font from the same size in points, which at 96 DPI makes
        /// 11 come out at about 14.7 pixels.
        /// </summary>
        public static double fontSizeDefault = 11;
        public static string fontFamilyDefault = "Tahoma";
        /// <summary>
        /// Text shown when the chart type is None, which the public Draw methods choose for inputs
        /// they cannot draw; Draw shows nothing for a null or empty message.
        /// </summary>
        public const string DEFAULT_EMPTY_MESSAGE = "Missing or invalid data";
        private string m_emptyMessage = DEFAULT_EMPTY_MESSAGE;
        public string EmptyMessage
        {
            get { return m_emptyMessage; }
            set { m_emptyMessage = value; }
        }

        /// <summary>
        /// Bit flags kept together in m_flags. The truncation bits are read by the normal renderer
        /// and most others by the histogram renderer; DrawNormal and DrawQuickView replace every
        /// bit except FLAG_SCALEFONT, so a chosen font-scaling mode survives a change of chart.
        /// </summary>
        public const int FLAG_TRUNCATEMIN         = 0x0001;
        public const int FLAG_TRUNCATEMAX         = 0x0002;
        public const int FLAG_SHOWVALUES          = 0x0004; // bucket values
        public const int FLAG_SHOWPERCENTILES     = 0x0008;
        public const int FLAG_OVERLAY_NORMAL      = 0x0010;
        public const int FLAG_SHOWLABELS		  = 0x0020; // bucket labels
        public const int FLAG_HISTOGRAMBORDER	  = 0x0040;
        public const int FLAG_NUMBERFORMAT_PERCENT= 0x0080;
        /// <summary>
        /// Lets ScaleFontFromSize resize the font when ChartProperties restores a layout saved at
        /// another size; RunProperties sets or clears it from the dialog's checkbox.
        /// </summary>
        public const int FLAG_SCALEFONT = 0x0100;
        public const int FLAG_QV_CURVE = 0x0200;
        public const int FLAG_QV_CUMULATIVE = 0x0400;
        public const int FLAG_QV_HISTOGRAM = 0x0800;

        /// <summary>
        /// The Quick View options, named as QuickView uses them; each is the control's own bit.
        /// </summary>
        public enum QuickViewFlags
        {
            /// <summary>
            /// Each member equals the matching control bit, so a combination of these values cast
            /// to int can be passed straight to DrawQuickView as its flags.
            /// </summary>
            FLAG_ADD_HISTOGRAM = FLAG_QV_HISTOGRAM,
            FLAG_ADD_CUMULATIVE = FLAG_QV_CUMULATIVE,
            FLAG_ADD_CURVE = FLAG_QV_CURVE,
            FLAG_ADD_BORDER = FLAG_HISTOGRAMBORDER,
            FLAG_ADD_VALUES = FLAG_SHOWVALUES,
            FLAG_SHOW_PCT_ENABLED = FLAG_SHOWPERCENTILES
        }

        /// <summary>
        /// Distribution parameters shared by the renderers. m_min and m_max are set by several
        /// public Draw methods and by DrawQuickView from the sorted data; the histogram renderer
        /// may widen them, and DrawBetaInternal overwrites m_mean with the beta mean, so these do
        /// not always hold what a caller passed.
        /// </summary>
        double m_min = -1.0;                  // values as used by drawing functions
        double m_max = 1.0;
        double m_mean = 0;
        double m_sd = 1.0;
        double m_mostlikely = 0;
        /// <summary>
        /// Weight of the mode in the PERT mean (min + max + lambda * mode) / (lambda + 2); m_A and
        /// m_B below are the beta shape parameters, which DrawBeta accepts only when positive.
        /// </summary>
        double m_lambda = 4.0;
        double m_A = 1.0;
        double m_B = 1.0;

        double m_mouseX = -1.0;
        double m_mouseY = -1.0;

        string m_strFontFamily = fontFamilyDefault;
        double m_dFontSize = fontSizeDefault;

        /// <summary>
        /// Setting this neither validates nor redraws; Draw picks the renderer from it on its next
        /// call, and each renderer assumes the fields its public Draw method checks are valid.
        /// </summary>
        public ChartType chartType
        {
            get { return m_chartType; }
            set { m_chartType = value; }
        }
        ChartType m_chartType = ChartType.None;

        /// <summary>
        /// Data sets are held by reference, not copied. DrawQuickView sorts its array in place
        /// before storing it and the histogram code depends on that ascending order;
        /// DrawCorrelation pairs the two sets by index.
        /// </summary>
        double[] m_dDataSet1 = null;
        double[] m_dDataSet2 = null;

        /// <summary>
        /// In the scatter plot label 1 sits under the X axis and label 2 runs up beside the Y axis;
        /// the histogram writes label 1 with the count at the top left.
        /// </summary>
        string m_strDataLabel1;              // Labels are used for vertical axis and
        string m_strDataLabel2;              // for cumulative/histogram chart

        /// <summary>
        /// Set to 10 by DrawQuickView; every histogram index, bar width and label loop divides by
        /// it or counts up to it.
        /// </summary>
        int m_iHistogramBuckets;             // For histogram, quick view and cumulative chart

        /// <summary>
        /// The gray pen is black at alpha 48, used for gridlines, ticks and markers. Renderers
        /// switch its DashStyle to Dash for mean markers and back to Solid right after, so later
        /// lines stay solid.
        /// </summary>
        Pen m_blackPen = new Pen(Color.FromArgb(255, 0, 0, 0), 1);
        Pen m_grayPen = new Pen(Color.FromArgb(48, 0, 0, 0), 1);

        /// <summary>
        /// m_context is the application-wide BufferedGraphicsManager.Current context; m_graphics is
        /// the back buffer for the control's full size and is null after a resize leaves either
        /// side under 2 pixels.
        /// </summary>
        BufferedGraphicsContext m_context;   // used to manage buffered graphics
        BufferedGraphics m_graphics;         // and to display them

        /// <summary>
        /// Bit set built from the FLAG_ constants; the Flags property exposes it unchanged.
        /// </summary>
        int m_flags;

        /// <summary>
        /// Current outline, fill and text colours. m_pen, m_shapeBrush and m_textBrush are built
        /// from them, and each path that edits a colour disposes and rebuilds those objects.
        /// </summary>
        Color clrFill;
        Color clrPen;
        Color clrText;

        FontFamily m_fontFamily;
        Font m_font;
        Pen m_pen;
        Brush m_shapeBrush;
        Brush m_textBrush;
        /// <summary>
        /// Shared text format. Renderers change its alignment as they go, so whatever one leaves
        /// behind is what the next DrawString sees unless it is set again.
        /// </summary>
        StringFormat m_stringFmt = new StringFormat();

        /// <summary>
        /// Snapshot taken by RunProperties before the dialog opens. ApplyChanges puts it back when
        /// the dialog asks to revert and RunProperties does so on Cancel; oldFont is the very font
        /// object in use before the dialog, so it is disposed only after OK has replaced it.
        /// </summary>
        Color oldClrPen;
        Color oldClrFill;
        Color oldClrText;
        Font oldFont;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem4;

        /// <summary>
        /// RedrawNow matches RedrawNowMethod; dRedrawNow is bound to it in the constructor so other
        /// code can hold a delegate that redraws this control.
        /// </summary>
        public delegate void EmbedClickEventHandler(object sender, EventArgs e);
        public delegate void RedrawNow();

        /// <summary>
        /// Raised by the Embed Active Chart menu item through OnEmbedClicked; the control does
        /// nothing else for embedding.
        /// </summary>
        public event EmbedClickEventHandler EmbedClicked;

        public RedrawNow dRedrawNow;

        /// <summary>
        /// InitializeComponent runs first because the menu items it creates get their handlers
        /// below. The buffer is allocated before Draw, which writes into it; m_chartType starts as
        /// None, so that first Draw, if the control already has a usable size, shows the empty
        /// message.
        /// </summary>
        public RAMPChartCtl()
        {
            InitializeComponent();

            clrFill = clrFillDefault;
            clrPen = clrPenDefault;
            clrText = clrTextDefault;
            m_flags = 0;
            m_min = 0;
            m_max = 0;
            m_mean = 0;
            m_fontFamily = new FontFamily(m_strFontFamily);
            m_font = new Font(m_fontFamily, (float)m_dFontSize, FontStyle.Regular, GraphicsUnit.Pixel);

            m_pen = new Pen(clrPen, 2);
            m_shapeBrush = new SolidBrush(clrFill);
            m_textBrush = new SolidBrush(clrText);

            m_context = BufferedGraphicsManager.Current;
            // The maximum is one pixel larger than the control on each side, so a buffer of the
            // control's full size fits within the context's limit.
            m_context.MaximumBuffer = new Size(this.Width + 1, this.Height + 1);
            Graphics graphics = CreateGraphics();
            m_graphics = m_context.Allocate(graphics,
                new Rectangle(0, 0, this.Size.Width, this.Size.Height));
            graphics.Dispose();

            Draw();

            ContextMenuStrip = contextMenuStrip1;

            this.Resize += new System.EventHandler(this.RAMPChartCtl_Resize);

            this.toolStripMenuItem1.Click += new System.EventHandler(this.toolStripMenuItem1_Click);
            this.toolStripMenuItem3.Click += new System.EventHandler(this.toolStripMenuItem3_Click);
            this.toolStripMenuItem4.Click += new System.EventHandler(this.toolStripMenuItem4_Click);

            dRedrawNow = new RedrawNow(this.RedrawNowMethod);
        }

        /// <summary>
        /// Invalidate only queues a paint and Draw then fills the buffer at once, so the buffer is
        /// current by the time the queued paint copies it.
        /// </summary>
        public void RedrawNowMethod()
        {
            this.Invalidate();
            Draw();
        }

        /// <summary>
        /// Handler for the dialog's ApplyChanges event, letting the chart preview or undo edits
        /// while the dialog is still open; the sender must be the RAMPChartProperties dialog. Pen
        /// and brushes are disposed and rebuilt from the chosen colours, but the font is only
        /// swapped by reference, because RunProperties still needs the snapshot font and decides
        /// later which one to dispose.
        /// </summary>
        public void ApplyChanges(object sender, RAMPChartPropertiesEventArgs e)
        {
            RAMPChartProperties p = (RAMPChartProperties)sender;
            m_pen.Dispose();
            m_shapeBrush.Dispose();
            m_textBrush.Dispose();
            if (e.Revert)
            {
                clrPen = oldClrPen;
                clrFill = oldClrFill;
                clrText = oldClrText;
                m_font = oldFont;
            }
            else
            {
                // The dialog holds each colour's alpha apart from its RGB, so the stored colour is
                // rebuilt from both.
                clrPen = Color.FromArgb(p.LineAlpha, (int)p.LineColor.R, (int)p.LineColor.G, (int)p.LineColor.B);
                clrFill = Color.FromArgb(p.FillAlpha, (int)p.FillColor.R, (int)p.FillColor.G, (int)p.FillColor.B);
                clrText = Color.FromArgb(p.TextAlpha, (int)p.TextColor.R, (int)p.TextColor.G, (int)p.TextColor.B);
                m_font = p.TextFont;
            }
            m_pen = new Pen(clrPen, 2);
            m_shapeBrush = new SolidBrush(clrFill);
            m_textBrush = new SolidBrush(clrText);
            Draw();
            this.Invalidate();
        }

        /// <summary>
        /// Rescales the font when the control's size differs from a saved size, only while
        /// FLAG_SCALEFONT is set. Each scale is the relative shrink of one side, and the side with
        /// the smaller relative change sets the factor: from 200 by 100 to 100 by 80, wScale is 0.5
        /// and hScale 0.2, so the size is multiplied by 0.8 and 11 becomes 8.8. The new font copies
        /// every other attribute, the old one is disposed, and nothing is redrawn here.
        /// </summary>
        public void ScaleFontFromSize( double oldWidth, double oldHeight )
        {
            if( ( m_flags & FLAG_SCALEFONT ) == 0 )
            {
                return;
            }
            if( Width == 0 || Height == 0 )
            {
                return;
            }
            Font f;
            double wScale = (oldWidth - Width) / oldWidth;
            double hScale = (oldHeight - Height) / oldHeight;

            float fFontSize = m_font.Size;
            if( System.Math.Abs( wScale ) > System.Math.Abs( hScale ) )
            {
                fFontSize *= (float)( 1 - hScale );
            }
            else 
            {
                fFontSize *= (float)( 1 - wScale );
            }
            f = new Font( m_font.Name, fFontSize, m_font.Style, m_font.Unit, m_font.GdiCharSet, m_font.GdiVerticalFont );
            m_font.Dispose();
            m_font = f;
        }

        private void toolStripMenuItem4_Click(object sender, EventArgs e)
        {
            RunProperties();
        }

        /// <summary>
        /// Opens the properties dialog modally and returns true when it closes with OK. Colours and
        /// font are snapshotted first, so previews made through ApplyChanges, and a Cancel, can be
        /// undone. On OK the dialog's values become the chart's and the old font is disposed;
        /// otherwise the snapshot is put back. Either way pen and brushes are rebuilt, the handler
        /// detached, the dialog disposed and the chart redrawn.
        /// </summary>
        public bool RunProperties()
        {
            oldClrPen = clrPen;
            oldClrFill = clrFill;
            oldClrText = clrText;
            oldFont = m_font;

            RAMPChartProperties p = new RAMPChartProperties();
            p.LineColor = clrPen;
            p.FillColor = clrFill;
            // The dialog gets a clone, so editing or disposing its font never touches m_font; on
            // OK that clone becomes the control's font.
            p.TextFont = (Font)m_font.Clone();
            p.LineAlpha = clrPen.A;
            p.FillAlpha = clrFill.A;
            p.TextAlpha = clrText.A;
            p.TextColor = clrText;
            p.ScaleFont = ( this.Flags & FLAG_SCALEFONT ) == FLAG_SCALEFONT;

            p.ApplyChanges += new RAMPChartProperties.ApplyHandler(ApplyChanges);
            System.Windows.Forms.DialogResult result = p.ShowDialog();

            // Whatever pen and brushes exist now, whether from before the dialog or rebuilt by a
            // preview, are disposed here; both branches below create fresh ones.
            m_pen.Dispose();
            m_shapeBrush.Dispose();
            m_textBrush.Dispose();
            if (result == DialogResult.OK)
            {
                clrPen = Color.FromArgb(p.LineAlpha, (int)p.LineColor.R, (int)p.LineColor.G, (int)p.LineColor.B);
                clrFill = Color.FromArgb(p.FillAlpha, (int)p.FillColor.R, (int)p.FillColor.G, (int)p.FillColor.B);
                clrText = Color.FromArgb(p.TextAlpha, (int)p.TextColor.R, (int)p.TextColor.G, (int)p.TextColor.B);
                m_font = p.TextFont;
                m_pen = new Pen(clrPen, 2);
                m_shapeBrush = new SolidBrush(clrFill);
                m_textBrush = new SolidBrush(clrText);
                // Only on OK is the pre-dialog font dropped; on Cancel it is put back as m_font
                // below.
                oldFont.Dispose();
                // The dialog's scale-font checkbox sets or clears that one bit and leaves the
                // others alone.
                if( p.ScaleFont ) 
                {
                    m_flags |= FLAG_SCALEFONT;
                }
                else
                {
                    m_flags &= ~FLAG_SCALEFONT;
                }
            }
            else
            {
                // restore the old colors in the chart
                clrPen = oldClrPen;
                clrFill = oldClrFill;
                clrText = oldClrText;
                m_font = oldFont;
                m_pen = new Pen(clrPen, 2);
                m_shapeBrush = new SolidBrush(clrFill);
                m_textBrush = new SolidBrush(clrText);
            }
            // The handler is detached so the dialog no longer refers to this control, and the
            // dialog is disposed.
            p.ApplyChanges -= new RAMPChartProperties.ApplyHandler(ApplyChanges);
            p.Dispose();

            Draw();
            this.Invalidate();

            if (result == DialogResult.OK)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Embed Active Chart only raises EmbedClicked; what embedding does is left to the
        /// subscribers.
        /// </summary>
        private void toolStripMenuItem3_Click(object sender, EventArgs e)
        {
            OnEmbedClicked(e);
        }

        /// <summary>
        /// Points per pixel from the horizontal screen resolution: 72 points per inch divided by
        /// dots per inch, so 96 DPI gives 0.75.
        /// </summary>
        public double GetPointsPerPixel()
        {
            float fDPI;
            Graphics g = CreateGraphics();
            fDPI = g.DpiX;
            g.Dispose();
            return 72.0 / fDPI;
        }

        /// <summary>
        /// Native block copy used by CopyImageToClipboard to move pixels from the back buffer's
        /// device context into a bitmap's.
        /// </summary>
        [DllImport("gdi32.dll")]
        static extern bool BitBlt(IntPtr hdcDest, int nXDest, int nYDest, 
            int nWidth, int nHeight, IntPtr hdcSrc, 
            int nXSrc, int nYSrc, int dwRop);

        [DllImport("gdi32.dll")]
        static extern long GetDeviceCaps(long hDC, long nIndex);

        [DllImport("user32.dll")]
        static extern long GetDC(long hwnd);

        [DllImport("user32.dll")]
        static extern long ReleaseDC(long hwnd, long hDC);

        /// <summary>
        /// Copies the back buffer, not the screen, to the clipboard as a bitmap, so the image
        /// matches the last Draw even if the control is covered. m_graphics must exist, which needs
        /// the control to be at least 2 pixels on each side. The bitmap takes its resolution from
        /// the buffer's Graphics, and it and its Graphics are disposed after SetImage returns.
        /// </summary>
        public void CopyImageToClipboard()
        {
            Bitmap image;
            Graphics graphics;

            // For image transfer to clipboard

            IntPtr hdc_buffer, hdc_bmp;                // Handles to device content

            // Save image to standard clipboard

            image = new Bitmap(Size.Width, Size.Height, m_graphics.Graphics);

            graphics = Graphics.FromImage(image);

            // Both device-context handles are held only for the copy and released before the
            // bitmap goes to the clipboard, since a Graphics cannot be drawn on while its handle
            // is out.
            hdc_buffer = m_graphics.Graphics.GetHdc();            // Get device handle
            hdc_bmp = graphics.GetHdc();             // Get device handle

            // Copies the whole control area, from the buffer's top-left corner to the bitmap's.
            BitBlt(hdc_bmp, 0, 0, Size.Width, Size.Height, hdc_buffer, 0, 0, 0x00CC0020);

            graphics.ReleaseHdc();
            m_graphics.Graphics.ReleaseHdc();

            Clipboard.SetImage(image);

            graphics.Dispose();
            image.Dispose();
        }

        private void toolStripMenuItem1_Click(object sender, EventArgs e)
        {
            CopyImageToClipboard();
        }

        /// <summary>
        /// Rebuilds the back buffer at the new size and redraws into it, disposing the old buffer
        /// first. Below 2 pixels on a side no buffer is made and m_graphics stays null; Draw itself
        /// returns early below 3 pixels, so no Draw call reaches a null buffer.
        /// </summary>
        private void RAMPChartCtl_Resize(object sender, EventArgs e)
        {
            m_context.MaximumBuffer = new Size(this.Width + 1, this.Height + 1);
            if (m_graphics != null)
            {
                m_graphics.Dispose();
                m_graphics = null;
            }
            if (this.Width < 2 || this.Height < 2)
                return;
            // The buffer is rendered onto the paint event's Graphics, so the window's Graphics
            // is needed only while the buffer is made.
            Graphics graphics = CreateGraphics();
            m_graphics = m_context.Allocate(graphics,
                new Rectangle(0, 0, this.Size.Width, this.Size.Height));
            graphics.Dispose();
            Draw();
            this.Invalidate();
        }

        /// <summary>
        /// Picks a tick step by trying 7 through 14 divisions with getScaleInternal and keeping the
        /// count whose rounded step fits the fewest whole intervals into drange, the first such
        /// count on a tie. It then runs getScaleInternal once more with that count so the out
        /// values belong to the winner; drange is passed by reference but not changed.
        /// </summary>
        private void getScale(ref double drange, double xspace, ref double dScale, ref double dScaleFactor,
                             ref string szFmt)
        {
            int ibestvalue = -1;
            int iamount = 0;
            int ivalue;

            for (int ict = 7; ict < 15; ict++)
            {
                getScaleInternal(ref drange, xspace, out dScale, out dScaleFactor, out szFmt, ict);
                ivalue = (int)(drange / dScale);
                if (ibestvalue == -1 || ivalue < iamount)
                {
                    iamount = ivalue;
                    ibestvalue = ict;
                }
            }

            getScaleInternal(ref drange, xspace, out dScale, out dScaleFactor, out szFmt, ibestvalue);
        }

        /// <summary>
        /// Turns drange / ict into a rounded step: the quotient is scaled by powers of ten into
        /// 1..10, rounded to the nearest whole number and scaled back, and since it is whole there
        /// the times-ten, multiple-of-five and divide-by-ten steps leave it as it is. For drange 37
        /// and ict 7 the quotient 5.29 gives 5 with format #0.00; for drange 0.3 it is 0.0429,
        /// scaled twice to 4.29, giving 0.04 and #0.00. dScaleFactor is the pixel length of one
        /// step across xspace.
        /// </summary>
        private void getScaleInternal(ref double drange, double xspace, out double dScale, out double dScaleFactor,
                             out string szFmt, int ict)
        {
            int ireg = 0;

            double dt = drange * 1.0 / ict;
            if (dt < 1.0)
            {
                while (dt < 1)
                {
                    ireg++;
                    dt *= 10.0;
                }

                dScale = (int)dt;

                if ((dt - dScale) >= .5)
                    dScale = dScale + 1;
                dScale = dScale * 10;
                dScale = (int)(dScale / 5) * 5;
                dScale /= 10;

                dScale *= Math.Pow(.1f, ireg);
                szFmt = "#0.0";

                for (int iopen = 1; iopen < ireg; iopen++)
                    szFmt += "0";
            }
            else
            {
                while (dt > 10)
                {
                    ireg++;
                    dt /= 10.0;
                }

                dScale = (int)(dt);

                if ((dt - dScale) >= .5)
                    dScale = dScale + 1;
                dScale = dScale * 10;
                dScale = (int)(dScale / 5) * 5;
                dScale /= 10;
                dScale *= Math.Pow(10.0, ireg);

                szFmt = "#0.00";
            }
            dScaleFactor = ((xspace * 1.0) / drange) * dScale;
        }

        /// <summary>
        /// Scatter plot of data set 1 on X against data set 2 on Y, with the sample correlation
        /// coefficient. DrawCorrelation ensures both arrays are non-null, non-empty and equally
        /// long, so they are read in step by index. Points are mapped by each set's own minimum and
        /// maximum into the central 85% of the width and 80% of the height, and the caption
        /// shortens when it would be too wide.
        /// </summary>
        private void DrawCorrelationInternal(Graphics graphics, Rectangle rc)
        {
            string caption;
            int i;

            double width = (double)(rc.Right - rc.Left);
            double xspace = width * 0.85;
            double height = (double)(rc.Bottom - rc.Top);
            double yintercept = height / 8.0;
            double yspace = height * 0.80;
            double dx, dy, dx_scale, dy_scale;

            RectangleF rr = new RectangleF(rc.Left, rc.Top, rc.Right - rc.Left - 1, rc.Bottom - rc.Top - 1);

            graphics.DrawRectangle(m_blackPen, rr.Left, rr.Top, rr.Right - rr.Left, rr.Bottom - rr.Top);
            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            Brush brush = new SolidBrush(clrPen);

            int size = m_dDataSet1.Length;

            double dCoeffCorr = 0;

            double x, y;

            double minx = 0;
            double maxx = 0;
            double miny = 0;
            double maxy = 0;
            double sx = 0;
            double sy = 0;
            double sxy = 0;
            double sxx = 0;
            double syy = 0;

            // In this first pass minx only counts the points, giving n for the formula; it is
            // reset to the real X minimum afterwards.
            for (i = 0; i < size; i++)
            {
                x = m_dDataSet1[i];
                y = m_dDataSet2[i];

                minx++;
                sxy += x * y;
                sx += x;
                sy += y;
                sxx += x * x;
                syy += y * y;
            }
            // Pearson coefficient from running sums: (n Σxy − Σx Σy) / √((n Σx² − (Σx)²)(n Σy² −
            // (Σy)²)). When the numerator is zero the root is never taken, so a set whose values
            // are all equal gives 0 instead of 0/0: with every x = 2, n Σxy = 2n Σy = Σx Σy.
            dCoeffCorr = minx * sxy - sx * sy;
            if( dCoeffCorr != 0 )
            { 
                dCoeffCorr /= System.Math.Sqrt((minx * sxx - sx*sx) * (minx * syy - sy*sy));
            }
            // Second pass for each set's range, used to stretch the points across the plot area.
            minx = maxx = m_dDataSet1[0];
            miny = maxy = m_dDataSet2[0];

            for (i = 1; i < size; i++)
            {
                if (m_dDataSet1[i] < minx)
                    minx = m_dDataSet1[i];
                if (m_dDataSet1[i] > maxx)
                    maxx = m_dDataSet1[i];
                if (m_dDataSet2[i] < miny)
                    miny = m_dDataSet2[i];
                if (m_dDataSet2[i] > maxy)
                    maxy = m_dDataSet2[i];
            }

            dx_scale = xspace / (maxx - minx);
            dy_scale = yspace / (maxy - miny);

            // Y axis at the left edge of the plot area, then the X axis along its bottom; the
            // margins are half of the unused 15% of width and 20% of height.
            graphics.DrawLine(m_blackPen, new PointF((float)(width - xspace) / 2, (float)(height - yspace) / 2),
                                        new PointF((float)(width - xspace) / 2, (float)(rc.Bottom - (height - yspace) / 2)));

            graphics.DrawLine(m_blackPen, new PointF((float)(width - xspace) / 2, (float)(rc.Bottom - (height - yspace) / 2)),
                                        new PointF((float)(rc.Right -(width - xspace) / 2), (float)(rc.Bottom - (height - yspace) / 2)));

            for (i = 0; i < size; i++)
            {
                dx = (m_dDataSet1[i] - minx) * dx_scale + (width - xspace) / 2;
                // Screen Y grows downward, so larger Y values are subtracted from the bottom of
                // the plot area.
                dy = rc.Bottom - (height - yspace) / 2 - (m_dDataSet2[i] - miny) * dy_scale;

                // Each point is a 3 by 3 pixel dot centred on its position.
                graphics.FillEllipse(brush, ((float)(dx - 1)), ((float)(dy - 1)), 3, 3);
            }
            brush.Dispose();

            caption = string.Format("n = {0}, Coefficient of correlation: {1:#0.000}", m_dDataSet1.Length, dCoeffCorr);
            m_stringFmt.LineAlignment = StringAlignment.Near;
            m_stringFmt.Alignment = StringAlignment.Far;

            // If the full caption, right-aligned at the plot's right end, measures wider than two
            // thirds of the control, the shorter rho form is used instead.
            if( graphics.MeasureString(caption, m_font, new PointF((float)(rc.Right-(width-xspace)/2), (float)(rc.Bottom - (height - yspace) / 2 + 2)), m_stringFmt).Width > Width*2.0/3.0 )
            {
                caption = string.Format("n = {0}, rho = {1:#0.000}", m_dDataSet1.Length, dCoeffCorr);
            }
            graphics.DrawString(caption, m_font, m_textBrush, 
                new PointF((float)(rc.Right-(width-xspace)/2), (float)(rc.Bottom - (height - yspace) / 2 + 2)), m_stringFmt);

            // Draw data labels on X and Y axes

            if (m_strDataLabel1 != null && m_strDataLabel1.Length > 0)
            {
                // Label 1 starts at the left end of the X axis just below it, as LineAlignment is
                // still Near from the caption.
                m_stringFmt.Alignment = StringAlignment.Near;
                graphics.DrawString(m_strDataLabel1, m_font, m_textBrush,
                        new PointF((float)((width - xspace) / 2),
                            (float)(rc.Bottom - (height - yspace) / 2 + 2)), m_stringFmt);
            }
            if (m_strDataLabel2 != null && m_strDataLabel2.Length > 0)
            {
                // After moving the origin to the bottom-left corner and turning -90 degrees, a
                // point (u, v) lands at screen x = v and y = height - u. The label therefore runs
                // upward to the left of the Y axis, ending level with the top of the plot area,
                // and ResetTransform returns later drawing to screen coordinates.
                m_stringFmt.LineAlignment = StringAlignment.Far;
                m_stringFmt.Alignment = StringAlignment.Far;
                graphics.TranslateTransform(0, rc.Bottom - rc.Top);
                graphics.RotateTransform(-90F);
                graphics.DrawString(m_strDataLabel2, m_font, m_textBrush,
                        new PointF((float)(height - (height - yspace) / 2),
                            (float)((width - xspace) / 2 - 2)), m_stringFmt);
                graphics.ResetTransform();
            }
        }

        /// <summary>
        /// Beta density for shapes m_A and m_B over 0..1, sampled at 101 evenly spaced x values and
        /// scaled so the tallest sample reaches the top of the plot area. The ends are sampled at
        /// 0.0001 and 0.9999 instead of 0 and 1, where dbeta returns 0, so the curve starts from
        /// the density near each end. A dashed line marks the mean, and the scale runs from 0 at
        /// min to 1 at max.
        /// </summary>
        private void DrawBetaInternal(Graphics graphics, Rectangle rc)
        {
            m_stringFmt.Alignment = StringAlignment.Near;
            m_stringFmt.LineAlignment = StringAlignment.Far;

            Rectangle rr = new Rectangle(rc.Left, rc.Top, rc.Right - rc.Left - 1, rc.Bottom - rc.Top - 1);

            graphics.DrawRectangle(m_blackPen, rr);
            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            double x, dPeakX;
            double lx = 0;
            double ux = 1;

            double width = (double)(rc.Right - rc.Left);
            double height = (double)(rc.Bottom - rc.Top);
            double yintercept = height / 8.0;
            double yspace = height * 0.80;
            double yp = rc.Bottom - (height - yspace) / 2.0;
            double rl = (double)rc.Left;
            double xintercept = width / 2.0;
            double dxspace = width * 0.85;

            PointF[] pts = new PointF[101];
            int i;
            double dYMax = 0;
            int iStep = 100;


            x = lx;

            // x advances by 0.01 per step; the first two branches catch any x at or beyond the
            // ends of 0..1.
            for (i = 0; i <= iStep; i++)
            {
                pts[i].X = (float)(rc.Left + (width - dxspace) / 2 + dxspace * i / iStep);
                if (x <= 0.0)
                {
                    pts[i].Y = (float)dbeta(0.0001, m_A, m_B);
                }
                else if (x >= 1.0)
                {
                    pts[i].Y = (float)dbeta(0.9999, m_A, m_B);
                }
                else
                {
                    pts[i].Y = (float)dbeta(x, m_A, m_B);
                }
                if (i == 0 || dYMax < pts[i].Y)
                {
                    dYMax = pts[i].Y;
                    dPeakX = pts[i].X;
                }
                x += ((ux - lx) / iStep);
            }

            // The largest sample maps to the full yspace height and a zero density to the axis
            // line yp.
            double yscale = yspace / dYMax;

            for (i = 0; i <= iStep; i++)
            {
                pts[i].Y = (float)(rc.Bottom - (height - yspace) / 2 - pts[i].Y * yscale);
            }

            // The beta mean A / (A + B) is written into m_mean; with A = 2 and B = 6 it is 0.25,
            // so the dashed marker sits a quarter of the way across the plot.
            m_mean = m_A / (m_A + m_B);
            double xMarker = rc.Left + (width - dxspace) / 2 + (m_mean - lx) * dxspace;
            m_grayPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
            graphics.DrawLine(m_grayPen,
                new PointF((float)xMarker, (float)0.0), new PointF((float)xMarker, (float)yp + 3));
            graphics.DrawString("" + (Char)956, m_font, m_textBrush, new PointF((float)xMarker + 2, (float)(rc.Top + (height - yspace) / 2)), m_stringFmt);
            m_grayPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;

            xMarker = rc.Left + (width - dxspace) / 2;
            graphics.DrawLine(m_grayPen, new PointF((float)xMarker, (float)0.0), new PointF((float)xMarker, (float)yp));
            graphics.DrawString("min", m_font, m_textBrush,
                new PointF((float)xMarker + 2, (float)(rc.Top + (height - yspace) / 2)), m_stringFmt);
            xMarker = rc.Right - (width - dxspace) / 2;
            graphics.DrawLine(m_grayPen, new PointF((float)xMarker, (float)0.0), new PointF((float)xMarker, (float)yp));
            graphics.DrawString("max", m_font, m_textBrush,
                new PointF((float)xMarker + 2, (float)(rc.Top + (height - yspace) / 2)), m_stringFmt);
            PointF[] pts1 = null;
            // Closes the fill down to the axis at any end where the curve is raised. Screen Y
            // grows downward, so pts[0].Y < pts[1].Y means the left end is higher than its
            // neighbour, and a baseline point is added below it; the right end is handled the same
            // way. With A = B = 0.5 both ends are high and the polygon gets 103 points; when
            // neither is raised the curve itself is filled.
            if (pts[0].Y < pts[1].Y && pts[iStep].Y < pts[iStep - 1].Y)
            {
                pts1 = new PointF[iStep + 3];
                for (i = 0; i < pts.Length; i++)
                {
                    pts1[i + 1] = pts[i];
                }
                pts1[0].X = pts1[1].X;
                pts1[0].Y = (float)(rc.Bottom - (height - yspace) / 2);
                pts1[iStep + 2].X = pts1[iStep + 1].X;
                pts1[iStep + 2].Y = (float)(rc.Bottom - (height - yspace) / 2);
            }
            else if (pts[0].Y < pts[1].Y)
            {
                pts1 = new PointF[iStep + 2];
                for (i = 0; i < pts.Length; i++)
                {
                    pts1[i + 1] = pts[i];
                }
                pts1[0].X = pts1[1].X;
                pts1[0].Y = (float)(rc.Bottom - (height - yspace) / 2);
            }
            else if (pts[iStep].Y < pts[iStep - 1].Y)
            {
                pts1 = new PointF[iStep + 2];
                for (i = 0; i < pts.Length; i++)
                {
                    pts1[i] = pts[i];
                }
                pts1[iStep + 1].X = pts1[iStep].X;
                pts1[iStep + 1].Y = (float)(rc.Bottom - (height - yspace) / 2);
            }

            if (pts1 != null)
                graphics.FillPolygon(m_shapeBrush, pts1);
            else
                graphics.FillPolygon(m_shapeBrush, pts);
            // The outline is drawn after the fill so the translucent fill does not tint it.
            graphics.DrawLines(m_pen, pts);
            graphics.DrawLine(m_blackPen, (float)rc.Left, (float)yp, (float)rc.Right, (float)yp);

            // Scale over a real range of 1.0 with value 0 at the plot's left margin, so ticks read
            // as fractions of the min-to-max span.
            DrawChartScale(graphics, dxspace, 1.0, yp, 0, (width - dxspace) / 2, rc);
        }

        /// <summary>
        /// Draws value ticks and labels along yAxis. The pixel of value 0, dstart, comes from one
        /// known pair, value dxValue at pixel dx, with dRealRange spanning xspace pixels. The step
        /// is 0.5, 0.25 or 1, 0.5, 0.25 times smaller powers of ten for ranges under 4; 2, 2.5, 5,
        /// then 10, 20, 25, 50 and so on for ranges over 10; and 1 otherwise.
        /// </summary>
        private void DrawChartScale(Graphics graphics, double xspace, double dRealRange, double yAxis, double dxValue, double dx,
            Rectangle rc)
        {
            double yspace = (rc.Right - rc.Left - xspace) / 2;
            double[] rgBase = { 1.0, 2.0, 2.5, 5.0 };
            double[] rgBase1 = { 1.0, 0.5, 0.25 };
            int i = 0;
            double dScale = 1.0;
            int iDecimals = 0;
            double dScaleFactor = dRealRange / xspace;

            double dstart = dx - (dxValue * xspace / dRealRange);
            string szFmt;
            double dValue = 0.0;
            if (dRealRange < 4)
            {
                // Steps down through 0.5, 0.25, 0.1, 0.05, 0.025, 0.01 and so on until the range
                // holds at least 4 steps, with iDecimals ending as the digits that step needs.
                // Range 1 stops at 0.25 with two decimals, range 3 at 0.5 with one, and range 0.3
                // goes on to 0.05 with two.
                do
                {
                    i++;
                    if (i >= rgBase1.Length)
                    {
                        i = 0;
                        dScale /= 10;
                        iDecimals++;
                    }
                }
                while ((dRealRange / (rgBase1[i] * dScale)) < 4);
                iDecimals += i;
                dScale = rgBase1[i] * dScale;
            }
            else if (dRealRange > 10.0)
            {
                // Steps up through 2, 2.5, 5, 10, 20, 25, 50 and so on until the range holds at
                // most 10 steps; range 50 stops at 5 and range 200 at 20. Only a step of exactly
                // 2.5 gets one decimal.
                do
                {
                    i++;
                    if (i >= rgBase.Length)
                    {
                        i = 0;
                        dScale *= 10;
                    }
                }
                while ((dRealRange / (rgBase[i] * dScale)) > 10);
                dScale = rgBase[i] * dScale;
                if (dScale == 2.5)
                    iDecimals = 1;
            }

            m_stringFmt.Alignment = StringAlignment.Center;
            m_stringFmt.LineAlignment = StringAlignment.Near;

            // #,##0 groups thousands; in the decimal case one 0 per decimal place follows the
            // point.
            if (iDecimals == 0)
            {
                szFmt = "#,##0";
            }
            else
            {
                szFmt = "#,##0.";
                for (int i1 = 0; i1 < iDecimals; i1++)
                    szFmt += "0";
            }
            // Ticks start at value 0, so every label is a whole multiple of the step; this loop
            // stops at the control's right edge and the one below, going left from minus one step,
            // at its left edge, so the ticks span the whole control rather than only the plot
            // area.
            while ((dstart + dValue * xspace / dRealRange) < rc.Right)
            {
                float fpos = (float)(dstart + dValue * xspace / dRealRange);

                // Each tick hangs 10 px below yAxis, with its label under the tick.
                graphics.DrawLine(m_grayPen, fpos, (float)yAxis, fpos, (float)yAxis + 10);
                graphics.DrawString(String.Format("{0:" + szFmt + "}", dValue), m_font, m_textBrush, new PointF(fpos,
                                                (float)yAxis + 10), m_stringFmt);
                dValue += dScale;
            }
            dValue = -dScale;
            while ((dstart + dValue * xspace / dRealRange) > rc.Left)
            {
                float fpos = (float)(dstart + dValue * xspace / dRealRange);

                graphics.DrawLine(m_grayPen, fpos, (float)yAxis, fpos, (float)yAxis + 10);
                graphics.DrawString(String.Format("{0:" + szFmt + "}", dValue), m_font, m_textBrush, new PointF(fpos,
                                                (float)yAxis + 10), m_stringFmt);
                dValue -= dScale;
            }
        }

        /// <summary>
        /// Draws EmptyMessage centred in dark gray with a point-size font made for this call. If
        /// the text would come within 10 pixels of the width, one line break replaces the last
        /// space, or, when there is none past the first character, the last '-', then ';', then
        /// '!', and the replaced character is dropped. The default message breaks as "Missing or
        /// invalid" over "data".
        /// </summary>
        private void DrawMessageInternal(Graphics graphics, Rectangle rc)
        {
            m_stringFmt.Alignment = StringAlignment.Center;
            m_stringFmt.LineAlignment = StringAlignment.Center;
            Font f = new Font(m_fontFamily, (float)m_dFontSize, FontStyle.Regular, GraphicsUnit.Point);
            SolidBrush brush = new SolidBrush(Color.DarkGray);
            // The line break goes into a copy, so a wider chart later shows the message whole.
            string message = EmptyMessage;
            if (graphics.MeasureString(message, f).Width >= rc.Width - 10)
            {
                // search for last instance of a space (or hyphen)
                // insert CR LF
                int pos = message.LastIndexOf(' ');
                if (pos <= 0)
                {
                    pos = message.LastIndexOf('-');
                    if (pos <= 0)
                    {
                        pos = message.LastIndexOf(';');
                    }
                    if (pos <= 0)
                    {
                        pos = message.LastIndexOf('!');
                    }
                    if (pos > 0)
                    {
                        message = message.Substring(0, pos) + "\r\n" + message.Substring(pos + 1);
                    }
                }
                else
                {
                    message = message.Substring(0, pos) + "\r\n" + message.Substring(pos + 1);
                }
            }
            // Centre alignment on both axes places the one or two lines around the midpoint of the
            // control.
            graphics.DrawString(message, f, brush, rc.Width / 2, rc.Height / 2, m_stringFmt);
            f.Dispose();
            brush.Dispose();
        }

        /// <summary>
        /// PERT shape drawn as a beta density over min..max. The mean is (min + max + lambda *
        /// mode) / (lambda + 2), and alpha and beta follow from the mean and mode: with min 0, mode
        /// 2, max 10 and lambda 4 the mean is 3, alpha 1.8 and beta 4.2. The shape's own mean, 1.8
        /// / 6 of the range, is again 3, so a dashed line is drawn there beside the mode line at 2.
        /// </summary>
        private void DrawPERTInternal(Graphics graphics, Rectangle rc)
        {
            m_stringFmt.Alignment = StringAlignment.Near;
            m_stringFmt.LineAlignment = StringAlignment.Far;

            // create a rectangle same size as drawing area for drawing a border
            Rectangle rr = new Rectangle(rc.Left, rc.Top, rc.Right - rc.Left - 1, rc.Bottom - rc.Top - 1);
            graphics.DrawRectangle(m_blackPen, rr);
            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            double x;
            double lx = 0;
            double ux = 1;

            double width = (double)(rc.Right - rc.Left);
            double xspace = width * 0.85;
            double height = (double)(rc.Bottom - rc.Top);
            double yintercept = height / 8.0;
            double yspace = height * 0.80;
            double yp = rc.Bottom - (height - yspace) / 2;
            double rl = (double)rc.Left;
            double xintercept = width / 2;
            double dxspace = width * 0.85;

            if (width <= 0)
                return;
            double dAlpha, dBeta;
            double mean = (m_min + m_max + m_lambda * m_mostlikely) / (m_lambda + 2.0);
            // When the mode equals the mean the general formula is 0/0, so alpha is set to lambda
            // / 2 + 1 directly; with lambda 4 and the mode midway, alpha and beta both come out as
            // 3.
            if (m_mostlikely == mean)
                dAlpha = m_lambda / 2.0 + 1.0;
            else
                dAlpha = (mean - m_min) * (2.0 * m_mostlikely - m_min - m_max)
                        / ((m_mostlikely - mean) * (m_max - m_min));
            dBeta = dAlpha * (m_max - mean) / (mean - m_min);

            PointF[] pts = new PointF[101];
            double[] ydata = new double[101];
            int i;
            double dmaxY = 0;
            int iStep = 100;
            double dShapeMean;

            double drange = m_max - m_min;

            double xMarker;

            xMarker = rc.Left + (width - dxspace) / 2 + ((m_mostlikely - m_min) / drange) * dxspace;
            graphics.DrawLine(m_blackPen,
                new PointF((float)xMarker, (float)0.0), new PointF((float)xMarker, (float)yp + 3));
            graphics.DrawString("mode", m_font, m_textBrush,
                new PointF((float)xMarker + 2, (float)(rc.Top + (height - yspace) / 2)), m_stringFmt);

            dShapeMean = dAlpha / (dAlpha + dBeta) * drange + m_min;
            if (dShapeMean != m_mostlikely)
            {
                xMarker = rc.Left + (width - dxspace) / 2 + ((dShapeMean - m_min) / drange) * dxspace;
                m_grayPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                graphics.DrawLine(m_grayPen,
                    new PointF((float)xMarker, (float)0.0), new PointF((float)xMarker, (float)yp + 3));
                m_grayPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
            }
            xMarker = rc.Left + (width - dxspace) / 2;
            graphics.DrawLine(m_grayPen,
                new PointF((float)xMarker, (float)0.0), new PointF((float)xMarker, (float)yp));
            graphics.DrawString("min", m_font, m_textBrush,
                new PointF((float)xMarker + 2, (float)(rc.Top + (height - yspace) / 2)), m_stringFmt);
            xMarker = rc.Right - (width - dxspace) / 2;
            graphics.DrawLine(m_grayPen,
                new PointF((float)xMarker, (float)0.0), new PointF((float)xMarker, (float)yp));
            graphics.DrawString("max", m_font, m_textBrush,
                new PointF((float)xMarker + 2, (float)(rc.Top + (height - yspace) / 2)), m_stringFmt);

            x = lx;

            // Samples dbeta on 0..1 in steps of 0.01; x is the fraction of the min-to-max span, so
            // pixel i sits at the same fraction of the plot width.
            for (i = 0; i <= iStep; i++)
            {
                pts[i].X = (float)(rc.Left + (width - dxspace) / 2 + dxspace * i / iStep);
                ydata[i] = dbeta(x, dAlpha, dBeta);
                x += ((ux - lx) / iStep);
                if (i == 0 || ydata[i] > dmaxY)
                    dmaxY = ydata[i];
            }

            double yscale = yspace / dmaxY;
            for (i = 0; i <= iStep; i++)
            {
                pts[i].Y = (float)(rc.Bottom - (height - yspace) / 2 - ydata[i] * yscale);
            }

            // Here the outline is drawn before the translucent fill, so the fill lies over it.
            graphics.DrawLines(m_pen, pts);
            graphics.FillPolygon(m_shapeBrush, pts);
            graphics.DrawLine(m_blackPen, new PointF((float)rc.Left, (float)yp), new PointF((float)rc.Right, (float)yp));

            // The mode's pixel is recomputed as the anchor so DrawChartScale puts the value
            // m_mostlikely exactly under the mode line.
            xMarker = rc.Left + (width - dxspace) / 2 + ((m_mostlikely - m_min) / drange) * dxspace;

            DrawChartScale(graphics, dxspace, drange, yp, m_mostlikely, xMarker, rc);
        }

        /// <summary>
        /// Log-gamma of xx from a six-term series evaluated at xx - 1 plus 1 through 6. dbeta uses
        /// it to form the beta normalising constant in logarithms, so large shape values do not
        /// overflow before the exponent is taken.
        /// </summary>
        private double lngamma(double xx)
        {
            double[] pCoeff = { 76.18009173, -86.50532033, 24.01409822, -1.231739516, 0.00120858003, -5.36382E-06 };

            double x = xx - 1;

            double dTemp = x + 5.5;
            dTemp = dTemp - (x + .5) * System.Math.Log(dTemp);
            double ser = 1.0;

            for (int j = 0; j < 6; j++)
            {
                x += 1.0;
                ser = ser + pCoeff[j] / x;
            }
            return (-dTemp + System.Math.Log(2.50662827465 * ser));
        }

        /// <summary>
        /// Beta density at x for shapes a and b: exp((a-1)ln x + (b-1)ln(1-x) - lnΓ(a) - lnΓ(b) +
        /// lnΓ(a+b)). Zero is returned at and outside 0 and 1, so no logarithm of 0 is taken. With
        /// a = b = 1 the exponent is lnΓ(2) - 2 lnΓ(1), about 0, so the density is about 1
        /// everywhere.
        /// </summary>
        private double dbeta(double x, double a, double b)
        {
            if (x <= 0.0 || x >= 1.0)
            {
                return (0.0);
            }
            else
            {
                return (Math.Exp((a - 1.0) * Math.Log(x) + (b - 1.0) * Math.Log(1.0 - x) - lngamma(a) - lngamma(b) + lngamma(a + b)));
            }
        }


        /// <summary>
        /// Standard normal density, largest at x = 0 and falling off symmetrically.
        /// </summary>
        private double dnorm(double x)
        {
            return (0.398942280401433 * System.Math.Exp(-x * x / 2.0));
        }

        /// <summary>
        /// Normal curve drawn in standard units and labelled in real values. By default it covers
        /// -4.5 to 4.5 standard deviations, with lx the left end and ux the span. FLAG_TRUNCATEMIN
        /// moves the left end to min when min is at or below the mean, FLAG_TRUNCATEMAX the right
        /// end to max when max is at or above it, and cut edges drop straight to the axis. With
        /// fLabel, gridlines mark -4 to 4 standard deviations, the mean in black.
        /// </summary>
        private void DrawNormalInternal(Graphics graphics, Rectangle rc, bool fFill, bool fLabel)
        {
            Rectangle rr = new Rectangle(rc.Left, rc.Top, rc.Right - rc.Left - 1, rc.Bottom - rc.Top - 1);

            double mean = m_mean;
            double sd = m_sd;

            graphics.DrawRectangle(m_blackPen, rr);
            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            double x;
            double ux = 9.0;
            double lx = -(ux / 2);

            double width = (double)(rc.Right - rc.Left);
            double height = (double)(rc.Bottom - rc.Top);
            double yintercept = height / 8.0;
            double yspace = height * 0.80;
            double yp = rc.Bottom - (height - yspace) / 2;
            double rl = (double)rc.Left;
            double xintercept = width / 2;
            double dxspace = width * 0.85;
            int i;
            PointF[] pts = new PointF[101];
            double[] ydata = new double[101];
            int iStep = 100;
            double yscale;
            double dmaxY = 0;
            double dLower = ux / 2;
            double dUpper = ux / 2;
            bool fTruncMin = false;
            bool fTruncMax = false;
            // For mean 10, sd 2 and min 7 the left end moves to -1.5 and ux becomes 6, keeping the
            // right end at 4.5; adding max 13 then sets the right end to 1.5 and ux to 3.
            if ((m_flags & FLAG_TRUNCATEMIN) > 0 && m_min <= m_mean)
            {
                dLower = (mean - m_min) / sd;
                lx = -dLower;
                ux = 4.5 - lx;
                fTruncMin = true;
            }
            if ((m_flags & FLAG_TRUNCATEMAX) > 0  && m_max >= m_mean)
            {
                dUpper = (m_max - mean) / sd;
                ux = dUpper - lx;
                fTruncMax = true;
            }
            if (fLabel)
            {
                for (x = -4; x <= 4; x++)
                {

                    // Gridline positions use the same lx and ux as the curve, so after truncation
                    // some of them fall outside the plot area.
                    double pos = rc.Left + (width - dxspace) / 2 + (x - lx) / ux * dxspace;
                    if (x == 0)
                    {
                        graphics.DrawLine(m_blackPen, new PointF((float)pos, (float)yp),
                            new PointF((float)pos, 0));
                    }
                    else
                    {
                        graphics.DrawLine(m_grayPen, new PointF((float)pos, (float)yp),
                            new PointF((float)pos, 0));
                    }
                }
            }

            // When the minimum is cut, point 0 is a baseline point under the left edge and
            // sampling starts at index 1 from the same x. When the maximum is cut, two slots are
            // held back for a point at the right edge and a baseline point below it, and iStep is
            // restored afterwards so all 101 points are scaled and drawn.
            if (fTruncMin || fTruncMax)
            {
                x = lx;
                i = 0;

                if (fTruncMin)
                {
                    pts[0].X = (float)(rc.Left + (width - dxspace) / 2 + (x - lx) / ux * dxspace);
                    ydata[0] = 0.0;
                    i++;
                }
                if (fTruncMax)
                {
                    iStep -= 2;
                }
                int j;
                for (j = i; j <= iStep; j++)
                {
                    pts[j].X = (float)(rc.Left + (width - dxspace) / 2 + (x - lx) / ux * dxspace);
                    ydata[j] = dnorm(x);
                    if (j == 0 || ydata[j] > dmaxY)
                        dmaxY = ydata[j];
                    // The step uses the reduced iStep, so with both ends cut, samples 1 to 98 end
                    // with x = dUpper exactly for the edge point at 99.
                    x += ux / iStep;
                }
                if (fTruncMax)
                {
                    pts[j].X = (float)(rc.Left + (width - dxspace) / 2 + (dUpper - lx) / ux * dxspace);
                    ydata[j] = dnorm(x);
                    if (j == 0 || ydata[j] > dmaxY)
                        dmaxY = ydata[j];
                    j++;
                    pts[j].X = pts[j - 1].X;
                    ydata[j] = 0.0;
                    iStep += 2;
                }
            }
            else
            {
                // Untruncated curve: 101 samples from lx in steps of ux / 100, spread evenly
                // across the plot width.
                x = lx;
                for (i = 0; i <= iStep; i++)
                {
                    pts[i].X = (float)(rc.Left + (width - dxspace) / 2 + dxspace * i / iStep);
                    ydata[i] = dnorm(x);
                    if (i == 0 || ydata[i] > dmaxY)
                        dmaxY = ydata[i];
                    x += ux / iStep;
                }
            }

            yscale = yspace / dmaxY;
            for (i = 0; i <= iStep; i++)
            {
                pts[i].Y = (float)(rc.Bottom - (height - yspace) / 2 - ydata[i] * yscale);
            }

            graphics.DrawLines(m_pen, pts);
            graphics.FillPolygon(m_shapeBrush, pts);
            graphics.DrawLine(m_blackPen, new PointF((float)rc.Left, (float)yp), new PointF((float)rc.Right, (float)yp));

            // Pixel of z = 0, the mean, used as the scale's anchor, with a real range of ux
            // standard deviations; with sd 2 and no truncation that range is 18, giving ticks
            // every 2.
            double dmean = rc.Left + (width - dxspace) / 2 + (0.0 - lx) / ux * dxspace;
            DrawChartScale(graphics, dxspace, ux * m_sd, yp, m_mean, dmean, rc);
        }

        /// <summary>
        /// Line-and-fill profile of data set 1 in 20 bins. The range is padded by 2.5% of max - min
        /// on each side and each bin is dt = padded range / 21 wide, counted by scanning every
        /// value; bin i is plotted at i / 20 of the full control width. For min 0 and max 100 the
        /// padded range is -2.5 to 102.5, dt is 5 and the bins span -2.5 to 97.5.
        /// </summary>
        private void DrawDistributionInternal(Graphics graphics, Rectangle rc)
        {
            Rectangle rr = new Rectangle(rc.Left, rc.Top, rc.Right - rc.Left - 1, rc.Bottom - rc.Top - 1);

            graphics.DrawRectangle(m_blackPen, rr);
            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            int i;
            double x, dt;
            double width = (double)(rc.Right - rc.Left);
            double height = (double)(rc.Bottom - rc.Top);
            double yintercept = height / 8.0;
            double xspace = width * 0.85;
            double yspace = height * 0.80;
            double yp = rc.Bottom - (height - yspace) / 2;
            double rl = (double)rc.Left;
            double xintercept = width / 2;
            double dxspace = width * 0.85;
            double dLow;
            double dHigh;
            int j;
            double recWidth;
            PointF[] pts;

            double dmaxY = 0;

            double yscale;

            graphics.DrawString(string.Format("n {0}, min {1}, max {2}", m_dDataSet1.Length, m_min, m_max), m_font,
                m_textBrush, new PointF(50, 50), m_stringFmt);

            dLow = m_min - ((m_max - m_min) * 0.025);
            dHigh = m_max + ((m_max - m_min) * 0.025);

            recWidth = dHigh - dLow;

            int rectNum = 20;
            pts = new PointF[rectNum];

            dt = recWidth / (rectNum + 1);

            for (x = dLow, i = 0; i < rectNum; i++)
            {
                pts[i].X = (float)(rc.Left + width * i / rectNum);
                pts[i].Y = 0;

                for (j = 0; j < m_dDataSet1.Length; j++)
                {
                    if (m_dDataSet1[j] >= x && m_dDataSet1[j] < (x + dt))
                    {
                        pts[i].Y++;
                    }
                }

                if (i == 0 || pts[i].Y > dmaxY)
                    dmaxY = pts[i].Y;

                x += dt;

            }

            // The fullest bin reaches the top of the plot area.
            yscale = yspace / dmaxY;

            for (i = 0; i < rectNum; i++)
            {
                pts[i].Y = (float)(rc.Bottom - (height - yspace) / 2 - pts[i].Y * yscale);
            }

            graphics.DrawLines(m_pen, pts);
            graphics.FillPolygon(m_shapeBrush, pts);

            graphics.DrawLine(m_blackPen, new PointF((float)rc.Left, (float)yp), new PointF((float)rc.Right, (float)yp));

            DrawChartScale(graphics, dxspace, recWidth, yp, dLow, (width - dxspace) / 2, rc);

        }

        /// <summary>
        /// Quick View histogram of data set 1, which DrawQuickView has sorted ascending and bounded
        /// with m_min and m_max. Values fall into m_iHistogramBuckets equal buckets; bars, counts
        /// or shares, borders and the cumulative and bucket curves are each switched by a flag.
        /// Bucket labels show each upper edge with just enough decimals to tell the edges apart,
        /// and the curves walk the sorted data with a moving upper edge instead of reusing the
        /// bucket counts.
        /// </summary>
        private void DrawHistogramInternal(Graphics graphics, Rectangle rc)
        {
            Rectangle rr = new Rectangle(rc.Left, rc.Top, rc.Right - rc.Left - 1, rc.Bottom - rc.Top - 1);

            graphics.DrawRectangle(m_blackPen, rr);
            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            int i, j, t1, t2, t3;

            double dt;
            double width = (double)(rc.Right - rc.Left);
            double height = (double)(rc.Bottom - rc.Top);
            double yintercept = height / 8.0;
            double xspace = width * 0.85;
            double yspace = height * 0.80;
            double yp = rc.Bottom - (height - yspace) / 2;
            double rl = (double)rc.Left;
            double xintercept = width / 2;
            double dxspace = width * 0.85;
            double dmax = 0;

            Pen dPen;

            double bucketTop;
            bool fDuplicate;

            int[] bucketCounts;
            string szFmt;
            string label;

            dPen = new Pen(clrPen, 1);

            m_stringFmt.Alignment = StringAlignment.Near;
            m_stringFmt.LineAlignment = StringAlignment.Near;
            // Top-left title made of data label 1 and the number of values.
            label = String.Format("{0} (n = {1})", m_strDataLabel1, m_dDataSet1.Length);

            graphics.DrawString(label, m_font, m_textBrush, new PointF(10, 10), m_stringFmt);

            bool fReset = false;

            // With every value equal, dt would be 0 and every index would divide by zero. The
            // range is widened by half the bucket count on each side; with 10 buckets, 5 becomes
            // 0..10. The widened range stays in m_min and m_max after this call, so a redraw
            // tests the sorted data's ends and widens from them again.
            if (m_dDataSet1[0] == m_dDataSet1[m_dDataSet1.Length - 1])
            {
                fReset = true;
                m_min = m_dDataSet1[0] - m_iHistogramBuckets / 2;
                m_max = m_dDataSet1[0] + m_iHistogramBuckets / 2;
            }

            // Bucket width; with min 0, max 100 and 10 buckets it is 10.
            dt = (m_max - m_min) / m_iHistogramBuckets;

            szFmt = "";
            string percentSuffix = (m_flags & FLAG_NUMBERFORMAT_PERCENT) > 0 ? "%" : "";

            // Whole-number labels once buckets are at least 1 wide. In percent mode the format
            // multiplies by 100, so a width of 0.01 already shows as whole percents.
            if (dt >= 1 || ((m_flags & FLAG_NUMBERFORMAT_PERCENT) > 0 && dt >= .01))
            {
                szFmt = "{0:#0" + percentSuffix + "}";
            }
            else
            {
                // Adds one decimal at a time until no two bucket lower edges format alike; for min
                // 0 and max 1 one decimal already gives 0.0 to 0.9. The drawn labels are the upper
                // edges, which step by the same width.
                szFmt = "{0:0.";

                fDuplicate = true;
                while (fDuplicate)
                {
                    fDuplicate = false;
                    szFmt += "0";

                    for (i = 0; !fDuplicate && i < m_iHistogramBuckets - 1; i++)
                    {
                        label = String.Format(szFmt + percentSuffix + "}", m_min + dt * i);
                        for (j = i + 1; !fDuplicate && j < m_iHistogramBuckets; j++)
                        {
                            string otherLabel = String.Format(szFmt + percentSuffix + "}", m_min + dt * j);
                            if (label.Equals(otherLabel))
                            {
                                fDuplicate = true;
                            }
                        }
                    }
                }

                szFmt += percentSuffix + "}";
            }

            m_stringFmt.Alignment = StringAlignment.Center;

            bucketCounts = new int[m_iHistogramBuckets];
            for (i = 0; i < m_iHistogramBuckets; i++)
            {
                bucketCounts[i] = 0;
            }

            if (fReset)
            {
                for (i = 0; i < m_dDataSet1.Length; i++)
                {
                    // In the widened case the index is shifted down one and clamped at 0. With
                    // every value 5 and 10 buckets the range is 0 to 10 and dt is 1, so (5 - 0) /
                    // 1 - 1 puts all values in bucket 4, whose label is its upper edge, 5.
                    t1 = (int)((m_dDataSet1[i] - m_min) / dt) - 1;
                    if (t1 >= m_iHistogramBuckets)
                        t1--;
                    if (t1 < 0)
                        t1 = 0;

                    bucketCounts[t1]++;
                }
            }
            else
            {
                for (i = 0; i < m_dDataSet1.Length; i++)
                {
                    // Buckets include their lower edge; the maximum lands on index
                    // m_iHistogramBuckets and is pulled back into the last bucket. With min 0 and
                    // max 100, 25 goes to bucket 2 and 100 to bucket 9.
                    t1 = (int)((m_dDataSet1[i] - m_min) / dt);
                    if (t1 >= m_iHistogramBuckets)
                        t1--;
                    bucketCounts[t1]++;
                }
            }


            for (i = 0; i < m_iHistogramBuckets; i++)
            {
                if (i == 0 || bucketCounts[i] > dmax)
                    dmax = bucketCounts[i];
            }

            // The fullest bucket reaches the top of the plot area; dmax is then reused as the left
            // x of the current bar, starting at the plot margin.
            double yscale = yspace / dmax;

            dmax = (width - dxspace) / 2;
            double barHeight;
            if ((m_flags & FLAG_QV_HISTOGRAM) != 0)
            {
                for (i = 0; i < m_iHistogramBuckets; i++)
                {
                    barHeight = bucketCounts[i] * yscale;
                    graphics.FillRectangle(m_shapeBrush, (float)dmax, (float)(yp - barHeight),
                        (float)(dxspace / m_iHistogramBuckets), (float)barHeight);

                    // Counts take precedence over shares when both flags are set; either is
                    // written just above the bar's top, centred on it.
                    if ((m_flags & FLAG_SHOWVALUES) > 0)
                    {
                        m_stringFmt.LineAlignment = StringAlignment.Far;
                        graphics.DrawString(String.Format("{0}", bucketCounts[i]), m_font, m_textBrush,
                            new PointF((float)(dmax + dxspace / m_iHistogramBuckets / 2), (float)(yp - barHeight)), m_stringFmt);
                    }
                    else if ((m_flags & FLAG_SHOWPERCENTILES) > 0)
                    {
                        m_stringFmt.LineAlignment = StringAlignment.Far;
                        graphics.DrawString(String.Format("{0:0%}", ((double)bucketCounts[i] / (double)m_dDataSet1.Length)), m_font, m_textBrush,
                            new PointF((float)(dmax + dxspace / m_iHistogramBuckets / 2), (float)(yp - barHeight)), m_stringFmt);
                    }

                    // Gray borders: each bar draws its left and top edges. Its right edge is drawn
                    // only where the next bar is lower, from this top down to that one, or down to
                    // the axis for the last bar; where the next bar is taller, its own left edge
                    // already covers the shared line.
                    if ((m_flags & FLAG_HISTOGRAMBORDER) > 0)
                    {
                        graphics.DrawLine(m_grayPen, (float)dmax, (float)(yp - barHeight), (float)dmax, (float)yp);
                        graphics.DrawLine(m_grayPen, (float)dmax, (float)(yp - barHeight),
                            (float)(dmax + dxspace / m_iHistogramBuckets), (float)(yp - barHeight));
                    }
                    dmax += dxspace / m_iHistogramBuckets;

                    if ((m_flags & FLAG_HISTOGRAMBORDER) > 0)
                    {
                        if (i == m_iHistogramBuckets - 1 || bucketCounts[i + 1] * yscale < barHeight)
                        {
                            graphics.DrawLine(m_grayPen, (float)dmax, (float)(yp - barHeight), (float)dmax,
                                    (i == m_iHistogramBuckets - 1) ? (float)yp : (float)(yp - bucketCounts[i + 1] * yscale));
                        }
                    }
                }
            }
            dmax = (width - dxspace) / 2;

            // Labels under the axis give each bucket's upper edge, m_min + dt * (i + 1), centred
            // under its bar.
            for (i = 0; i < m_iHistogramBuckets; i++)
            {
                m_stringFmt.LineAlignment = StringAlignment.Near;
                graphics.DrawString(String.Format(szFmt, m_min + dt * (i + 1)), m_font, m_textBrush,
                    new PointF((float)(dmax + dxspace / m_iHistogramBuckets / 2), (float)(yp + 3)), m_stringFmt);
                dmax += dxspace / m_iHistogramBuckets;
            }

            // Quick View cumulative curve

            t1 = t2 = m_iHistogramBuckets;
            // t3 is the bar width cut to whole pixels. dmax starts half a bar left of the plot, so
            // point i of a curve falls near the centre of bucket i - 1, with the cut-off fractions
            // shifting later points slightly left.
            t3 = (int)(dxspace / t1);
            dmax = (width - dxspace) / 2 - dxspace / m_iHistogramBuckets / 2;

            // Cumulative curve: bucketTop climbs one bucket width per point and k walks the sorted
            // data past every value at or below it, so sum is the running count. The extra point
            // after the last bucket has bucketTop above m_max, so every value is counted by then
            // and n, the largest sum, equals the data length. Point 0 sits on the axis, and n
            // reaches the top of the plot area.
            if ((m_flags & FLAG_QV_CUMULATIVE) != 0)
            {
                dt = (m_max - m_min) / m_iHistogramBuckets;
                bucketTop = m_min;

                // number of values localized by this point
                int k = 0;

                // number of values up to this bucket
                int sum = 0;

                // largest count
                int n = 0;

                PointF[] pts1 = new PointF[t1 + 2];

                pts1[0].X = (float)dmax;
                pts1[0].Y = (float)0;

                for (i = 1; i <= t1 + 1; i++)
                {
                    bucketTop += dt; // upper edge of the current bucket
                    while (k < m_dDataSet1.Length && m_dDataSet1[k] <= bucketTop)
                    {
                        k++;
                        sum++;
                    }
                    pts1[i].X = (float)(dmax + i * t3);
                    pts1[i].Y = sum;
                    if (sum > n)
                    {
                        n = sum;
                    }
                }
                for (i = 0; i <= t1 + 1; i++)
                {
                    pts1[i].Y = (float)(yp - pts1[i].Y * (height * 0.8) / n);
                }

                // if only cumulative
                if ((m_flags & FLAG_QV_HISTOGRAM) == 0)
                {
                    // Without bars the curve gets its own fill: pts2 is the curve plus an axis
                    // point under its last point and a copy of point 0, which already lies on the
                    // axis. Gray lines at 25, 50, 75 and 100% of the plot height are labelled as
                    // shares of n, and a gray drop line runs from each interior point to the axis.
                    PointF[] pts2 = new PointF[pts1.Length + 2];
                    for (i = 0; i < pts1.Length; i++)
                    {
                        pts2[i] = pts1[i];
                    }
                    pts2[i] = pts2[i - 1];
                    pts2[i].Y = (float)yp;
                    pts2[i + 1] = pts2[0];
                    m_stringFmt.LineAlignment = StringAlignment.Near;
                    m_stringFmt.Alignment = StringAlignment.Near;
                    graphics.DrawLine(m_grayPen, pts1[0].X, (float)(yp - (height * 0.8) * .25), pts1[pts1.Length - 1].X, (float)(yp - (height * 0.8) * .25));
                    graphics.DrawString("25%", m_font, m_textBrush, new PointF(pts1[0].X, (float)(yp - (height * 0.8) * .25)), m_stringFmt);
                    graphics.DrawLine(m_grayPen, pts1[0].X, (float)(yp - (height * 0.8) * .5), pts1[pts1.Length - 1].X, (float)(yp - (height * 0.8) * .5));
                    graphics.DrawString("50%", m_font, m_textBrush, new PointF(pts1[0].X, (float)(yp - (height * 0.8) * .5)), m_stringFmt);
                    graphics.DrawLine(m_grayPen, pts1[0].X, (float)(yp - (height * 0.8) * .75), pts1[pts1.Length - 1].X, (float)(yp - (height * 0.8) * .75));
                    graphics.DrawString("75%", m_font, m_textBrush, new PointF(pts1[0].X, (float)(yp - (height * 0.8) * .75)), m_stringFmt);
                    graphics.DrawLine(m_grayPen, pts1[0].X, (float)(yp - (height * 0.8) * 1), pts1[pts1.Length - 1].X, (float)(yp - (height * 0.8) * 1));
                    graphics.DrawString("100%", m_font, m_textBrush, new PointF(pts1[0].X, (float)(yp - (height * 0.8) * 1)), m_stringFmt);
                    graphics.FillPolygon(m_shapeBrush, pts2);
                    for (i = 1; i < pts1.Length-1; i++)
                    {
                        graphics.DrawLine(m_grayPen, pts1[i], new PointF(pts1[i].X, (float)yp));
                    }
                }
                // Drawn as a cardinal spline through the points with the default tension, so it
                // passes through each point and may bow slightly between them.
                graphics.DrawCurve(m_pen, pts1);
            }

            // Quick View bucket curve

            t1 = t2 = m_iHistogramBuckets;
            t3 = (int)(dxspace / t1);
            dmax = (width - dxspace) / 2 - dxspace / m_iHistogramBuckets / 2;

            // Bucket curve: the same walk as the cumulative pass, but sum restarts at each point,
            // giving the count above the previous upper edge and at or below this one. It is
            // scaled to its own largest count and drawn with tension 0.25, which bends less than
            // the default.
            if ((m_flags & FLAG_QV_CURVE) != 0)
            {
                dt = (m_max - m_min) / m_iHistogramBuckets;
                bucketTop = m_min;

                // number of values localized by this point
                int k = 0;

                // number in this bucket
                int sum = 0;

                // largest bucket count
                int n = 0;

                PointF[] pts1 = new PointF[t1 + 2];

                pts1[0].X = (float)dmax;
                pts1[0].Y = (float)0;

                for (i = 1; i <= t1 + 1; i++)
                {
                    sum = 0;
                    bucketTop += dt; // upper edge of the current bucket
                    while (k < m_dDataSet1.Length && m_dDataSet1[k] <= bucketTop)
                    {
                        k++;
                        sum++;
                    }
                    pts1[i].X = (float)(dmax + i * t3);
                    pts1[i].Y = sum;
                    if (sum > n)
                    {
                        n = sum;
                    }
                }
                for (i = 0; i <= t1 + 1; i++)
                {
                    pts1[i].Y = (float)(yp - pts1[i].Y * (height * 0.8) / n);
                }

                graphics.DrawCurve(m_pen, pts1, (float)0.25);
            }

            // The axis line is drawn last so it lies on top of bars and fills.
            graphics.DrawLine(m_blackPen, (float)rc.Left, (float)yp, (float)rc.Right, (float)yp);
            dPen.Dispose();
        }

        /// <summary>
        /// Uniform shape: a filled rectangle spanning the plot area from min to max, its top edge
        /// in the outline pen and a black line at the midpoint labelled mean. The scale puts m_min
        /// at the plot's left margin over the range max - min, which DrawUniform keeps above 0.
        /// </summary>
        private void DrawUniformInternal(Graphics graphics, Rectangle rc)
        {
            Rectangle rr = new Rectangle(rc.Left, rc.Top, rc.Right - rc.Left - 1, rc.Bottom - rc.Top - 1);

            graphics.DrawRectangle(m_blackPen, rr);
            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            double x;

            double width = (double)(rc.Right - rc.Left);
            double xspace = width * 0.85;
            double height = (double)(rc.Bottom - rc.Top);
            double yintercept = height / 8.0;
            double yspace = height * 0.80;
            double yp = rc.Bottom - (height - yspace) / 2;
            double rl = (double)rc.Left;
            double xintercept = width / 2;
            double dxspace = width * 0.85;

            PointF[] pts = new PointF[4];
            double range;
            range = m_max - m_min;

            pts[0].X = (float)(rc.Left + (width - xspace) / 2);
            pts[0].Y = (float)(rc.Bottom - (height - yspace) / 2);
            pts[1].X = (float)(rc.Left + (width - xspace) / 2);
            pts[1].Y = (float)(rc.Top + (height - yspace) / 2);
            pts[2].X = (float)(rc.Right - (width - xspace) / 2);
            pts[2].Y = (float)(rc.Top + (height - yspace) / 2);
            pts[3].X = (float)(rc.Right - (width - xspace) / 2);
            pts[3].Y = (float)(rc.Bottom - (height - yspace) / 2);

            graphics.DrawLine(m_grayPen, pts[0].X, 0, pts[0].X, (float)yp);

            graphics.DrawLine(m_blackPen,
                new PointF(pts[1].X + (pts[2].X - pts[1].X) / 2, (float)0.0),
                new PointF(pts[1].X + (pts[2].X - pts[1].X) / 2, (float)yp + 3));

            graphics.DrawLine(m_grayPen, pts[2].X, 0, pts[2].X, (float)yp);

            graphics.FillPolygon(m_shapeBrush, pts);
            graphics.DrawLine(m_pen, pts[1], pts[2]);

            m_stringFmt.Alignment = StringAlignment.Near;
            m_stringFmt.LineAlignment = StringAlignment.Far;

            x = rc.Top + (height - yspace) / 2;

            graphics.DrawString("min", m_font, m_textBrush,
                        new PointF(pts[0].X + 2, (float)x), m_stringFmt);
            graphics.DrawString("mean", m_font, m_textBrush,
                        new PointF(pts[1].X + (pts[2].X - pts[1].X) / 2 + 2, (float)x), m_stringFmt);
            graphics.DrawString("max", m_font, m_textBrush,
                        new PointF(pts[2].X + 2, (float)x), m_stringFmt);

            graphics.DrawLine(m_blackPen, (float)rc.Left, (float)yp, (float)rc.Right, (float)yp);

            DrawChartScale(graphics, xspace, range, yp, m_min, (width - xspace) / 2, rc);
        }

        /// <summary>
        /// Triangular shape with corners at min and max on the axis and the apex at the mode's
        /// fraction of the range. The mean (min + max + mode) / 3 gets a dashed line when it
        /// differs from the mode: for 0, 2 and 10 the apex is 20% across and the mean line, at 4,
        /// is 40% across. The scale is anchored so the mode's value sits under the apex.
        /// </summary>
        private void DrawTriangularInternal(Graphics graphics, Rectangle rc)
        {
            Rectangle rr = new Rectangle(rc.Left, rc.Top, rc.Right - rc.Left - 1, rc.Bottom - rc.Top - 1);

            graphics.DrawRectangle(m_blackPen, rr);
            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            double x;

            double width = (double)(rc.Right - rc.Left);
            double xspace = width * 0.85;
            double height = (double)(rc.Bottom - rc.Top);
            double yintercept = height / 8.0;
            double yspace = height * 0.80;
            double yp = rc.Bottom - (height - yspace) / 2;
            double rl = (double)rc.Left;
            double xintercept = width / 2;
            double dxspace = width * 0.85;

            PointF[] pts = new PointF[3];


            double range = m_max - m_min;
            double xMean;

            pts[0].X = (float)(rc.Left + (width - xspace) / 2);
            pts[0].Y = (float)(rc.Bottom - (height - yspace) / 2);
            pts[1].X = (float)(rc.Left + (width - xspace) / 2 + xspace * (m_mostlikely - m_min) / range);
            pts[1].Y = (float)(rc.Top + (height - yspace) / 2);
            pts[2].X = (float)(rc.Right - (width - xspace) / 2);
            pts[2].Y = (float)(rc.Bottom - (height - yspace) / 2);

            graphics.DrawLine(m_grayPen, new PointF(pts[0].X, (float)0.0), new PointF(pts[0].X, (float)yp));
            graphics.DrawLine(m_blackPen,
                new PointF(pts[1].X, (float)0), new PointF(pts[1].X, (float)yp + 3));
            graphics.DrawLine(m_grayPen, new PointF(pts[2].X, (float)0.0), new PointF(pts[2].X, (float)yp));

            double dMean;
            dMean = (m_min + m_max + m_mostlikely) / 3;

            if (dMean != m_mostlikely)
            {
                xMean = rc.Left + (width - xspace) / 2 + (xspace * (dMean - m_min)) / range;
                m_grayPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                graphics.DrawLine(m_grayPen, new PointF((float)xMean, (float)0.0), new PointF((float)xMean, (float)yp + 3));
                m_grayPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
            }

            graphics.DrawLines(m_pen, pts);
            graphics.FillPolygon(m_shapeBrush, pts);

            m_stringFmt.Alignment = StringAlignment.Near;
            m_stringFmt.LineAlignment = StringAlignment.Far;

            x = rc.Top + (height - yspace) / 2;
            graphics.DrawString("min", m_font, m_textBrush,
                        new PointF(pts[0].X + 2, (float)x), m_stringFmt);
            graphics.DrawString("mode", m_font, m_textBrush,
                        new PointF(pts[1].X + 2, (float)x), m_stringFmt);
            graphics.DrawString("max", m_font, m_textBrush,
                        new PointF(pts[2].X + 2, (float)x), m_stringFmt);
            graphics.DrawLine(m_blackPen, new PointF((float)rc.Left, (float)yp), new PointF((float)rc.Right, (float)yp));

            DrawChartScale(graphics, xspace, range, yp, m_mostlikely, pts[1].X, rc);
        }

        // draw curve methods- each sets the chart type for further drawing & erase method refreshing

        public void DrawNormal(double mean, double sd, bool limitMin, double min, bool limitMax, double max)
        {
            // Stores the normal parameters; min and max are kept even when their limit is off.
            // Every flag except FLAG_SCALEFONT is cleared first, so histogram bits from an earlier
            // Quick View cannot linger, and a standard deviation of 0 or less shows the empty
            // message instead of being divided by.
            m_mean = mean;
            m_sd = sd;
            m_min = min;
            m_max = max;
            m_flags &= FLAG_SCALEFONT;
            if (limitMin)
                m_flags |= FLAG_TRUNCATEMIN;
            if (limitMax)
                m_flags |= FLAG_TRUNCATEMAX;

            if (m_sd > 0)
            {
                m_chartType = ChartType.Normal;
            }
            else
            {
                m_chartType = ChartType.None;
            }
            Draw();

            Invalidate();
        }

        /// <summary>
        /// Non-positive shapes show the empty message; dbeta takes lngamma of both shapes and of
        /// their sum.
        /// </summary>
        public void DrawBeta(double w, double v)
        {
            m_chartType = ChartType.Beta;
            m_A = w;
            m_B = v;
            if (m_A <= 0 || m_B <= 0)
            {
                m_chartType = ChartType.None;
            }
            Draw();
            Invalidate();
        }

        public void DrawTriangular(double min, double ml, double max)
        {
            // The parameters are stored even when they are rejected below, so m_min and m_max may
            // hold values no chart is using.
            m_chartType = ChartType.Triangular;
            m_min = min;
            m_max = max;
            m_mostlikely = ml;
            // The mode must lie within min..max, and max must be above min. Otherwise the empty
            // message is shown.
            if (m_min <= m_mostlikely && m_max >= m_mostlikely && m_min < m_max)
            {
                m_chartType = ChartType.Triangular;
            }
            else
            {
                m_chartType = ChartType.None;
            }
            Draw();
            Invalidate();
        }

        public void DrawUniform(double min, double max)
        {
            // A min equal to max would leave a zero range to scale by, so it is rejected together
            // with any min above max.
            m_chartType = ChartType.Uniform;
            m_min = min;
            m_max = max;
            if (m_min >= m_max)
            {
                m_chartType = ChartType.None;
            }
            Draw();
            Invalidate();
        }

        public void DrawPERT(double min, double ml, double max, double lambda)
        {
            // Same checks as DrawTriangular: the mode within min..max and max above min, which
            // keeps the PERT range non-zero.
            m_chartType = ChartType.PERT;
            m_min = min;
            m_max = max;
            m_mostlikely = ml;
            m_lambda = lambda;
            if (m_min <= m_mostlikely && m_max >= m_mostlikely && m_min < m_max)
            {
                m_chartType = ChartType.PERT;
            }
            else
            {
                m_chartType = ChartType.None;
            }
            Draw();
            Invalidate();
        }

        public void DrawCorrelation(double[] d1, double[] d2, string label1, string label2)
        {
            // Arrays and labels are stored by reference. Null, unequal or empty sets show the
            // empty message, so the scatter renderer can read both sets by index and start from
            // element 0.
            m_chartType = ChartType.Correlation;
            m_dDataSet1 = d1;
            m_dDataSet2 = d2;
            m_strDataLabel1 = label1;
            m_strDataLabel2 = label2;
            if (d1 == null || d2 == null || d1.Length != d2.Length || d1.Length == 0)
            {
                m_chartType = ChartType.None;
            }
            Draw();
            Invalidate();
        }

        public void DrawEmptyChart()
        {
            // Shows the empty message without clearing any stored data or flags.
            m_chartType = ChartType.None;
            Draw();
            Invalidate();
        }

        // Create quick view

        public void DrawQuickView(double[] d, string addr, int flags)
        {
            // Sets up the histogram with 10 buckets. The caller's flags replace the current ones
            // except FLAG_SCALEFONT, which is kept. The array is sorted in place, so the caller
            // sees it reordered, and its ends give m_min and m_max; a null or empty array shows
            // the empty message instead.
            m_chartType = ChartType.Histogram;
            m_strDataLabel1 = addr;
            m_dDataSet1 = d;
            m_iHistogramBuckets = 10;

            m_flags = flags | ( m_flags & FLAG_SCALEFONT );
            if (d == null || d.Length == 0)
            {
                m_chartType = ChartType.None;
            }
            else
            {
                Array.Sort(d);
                m_min = d[0];
                m_max = d[d.Length - 1];
            }

            Draw();

            Invalidate();
        }


        /// <summary>
        /// Repaints the back buffer: fills it white with a black border one pixel inside the
        /// control's size, then runs the renderer for m_chartType on the full-size rectangle. It
        /// returns without drawing when either side is under 3 pixels, which also keeps it off a
        /// null buffer. It does not invalidate; callers do that so the new buffer reaches the
        /// screen.
        /// </summary>
        private void Draw()
        {
            Rectangle rect = new Rectangle(0, 0, Size.Width - 1, Size.Height - 1);

            if( rect.Width < 2 || rect.Height < 2 )
            {
                return;
            }
            Brush whiteBrush = new SolidBrush(Color.White);
            Pen blackPen = new Pen(Color.Black);
            m_graphics.Graphics.FillRectangle(whiteBrush, rect);
            m_graphics.Graphics.DrawRectangle(blackPen, rect);
            whiteBrush.Dispose();
            blackPen.Dispose();
            rect = new Rectangle(0, 0, Size.Width, Size.Height);

            {
                // always redraw
                switch (m_chartType)
                {
                    case ChartType.Distribution:
                        DrawDistributionInternal(m_graphics.Graphics, rect);
                        break;
                    case ChartType.Histogram:
                        DrawHistogramInternal(m_graphics.Graphics, rect);
                        break;
                    case ChartType.Uniform:
                        DrawUniformInternal(m_graphics.Graphics, rect);
                        break;
                    case ChartType.Triangular:
                        DrawTriangularInternal(m_graphics.Graphics, rect);
                        break;
                    case ChartType.Normal:
                        DrawNormalInternal(m_graphics.Graphics, rect, true, true);
                        break;
                    case ChartType.PERT:
                        DrawPERTInternal(m_graphics.Graphics, rect);
                        break;
                    case ChartType.Beta:
                        DrawBetaInternal(m_graphics.Graphics, rect);
                        break;
                    case ChartType.Correlation:
                        DrawCorrelationInternal(m_graphics.Graphics, rect);
                        break;
                    case ChartType.None:
                        // With an empty message the chart stays plain white inside its border.
                        if (EmptyMessage != null && !EmptyMessage.Equals(""))
                            DrawMessageInternal(m_graphics.Graphics, rect);
                        break;
                    case ChartType.Cumulative:
                        // not implemented
                        break;
                    default:
                        // unknown chart type
                        break;
                }
            }
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            base.OnPaint(pe);

            // Painting only blits the buffer. All chart work happens in Draw. Under 2 px there is no
            // buffer, and nothing is drawn.
            if (m_graphics != null)
                m_graphics.Render(pe.Graphics);
        }

        /// <summary>
        /// Raised only when something is subscribed, with this control as sender.
        /// </summary>
        protected void OnEmbedClicked(EventArgs e)
        {
            if (EmbedClicked != null)
                EmbedClicked(this, e);
        }

        public void DoNothing()
        {
            return;
        }

        /// <summary>
        /// Shows or hides the Embed Active Chart menu item; EmbedOptionEnabled below greys it out
        /// instead.
        /// </summary>
        public bool EmbedOptionVisible
        {
            get { return toolStripMenuItem3.Visible; }
            set { toolStripMenuItem3.Visible = value; }
        }

        public bool EmbedOptionEnabled
        {
            get { return toolStripMenuItem3.Enabled; }
            set { toolStripMenuItem3.Enabled = value; }
        }

        /// <summary>
        /// Direct access to the flag bits; setting them does not redraw, and DrawNormal or
        /// DrawQuickView later overwrite all bits but FLAG_SCALEFONT.
        /// </summary>
        public int Flags
        {
            get { return m_flags; }
            set { m_flags = value; }
        }

        // create a string containing all of the object properties to be used by deserialize
        public string SerializeFont( Font f )
        {
            // Uses the Font type converter's text form and swaps each '|' for '::', so a font
            // string cannot split the '|'-separated ChartProperties string; DeserializeFont
            // reverses the swap.
            System.ComponentModel.TypeConverter tc = System.ComponentModel.TypeDescriptor.GetConverter(typeof(Font));
            return tc.ConvertToString( f ).Replace( "|", "::");
        }

        /// <summary>
        /// Replaces the caller's font variable: the old font is disposed first, then the text is
        /// converted back, and if conversion throws, a pixel font from the default family and size
        /// takes its place, so the variable holds a new font either way.
        /// </summary>
        public void DeserializeFont( ref Font f, string s )
        {
            s = s.Replace( "::", "|");
            f.Dispose();
            try
            {
                System.ComponentModel.TypeConverter tc = System.ComponentModel.TypeDescriptor.GetConverter(typeof(Font));
                f = (Font)tc.ConvertFromString(s);
            }
            catch( Exception )
            {
                f = new Font(m_fontFamily, (float)m_dFontSize, FontStyle.Regular, GraphicsUnit.Pixel);
            }
        }

        /// <summary>
        /// Seven '|'-separated fields: flags, width, height, then pen, fill and text colour as
        /// signed ARGB integers, then the font. The default pen colour, alpha 255 with 51, 102,
        /// 170, is written as -13408598.
        /// </summary>
        public string ChartProperties
        {
            get
            {
                return string.Format("{0}|{1}|{2}|{3}|{4}|{5}|{6}",
                    Flags, Width, Height,
                    clrPen.ToArgb(), clrFill.ToArgb(),
                    clrText.ToArgb(), SerializeFont(m_font) );
            }
            // Restores what the getter wrote, field by field, and accepts strings with fewer
            // fields. The saved width and height are not applied to the control; they only tell
            // ScaleFontFromSize how the font should change for the current size. Flags are parsed
            // before the font is restored and rescaled, so FLAG_SCALEFONT from the string decides
            // whether scaling happens. Nothing is redrawn.
            set
            {
                double w = Width;
                double h = Height;
                if (value == null)
                {
                    return;
                }
                string[] items = value.Split('|');
                if( items.Length > 0 )
                {
                    try 
                    {
                        // An unreadable flags field clears all flags and reports the parse error
                        // in a message box.
                        m_flags = int.Parse(items[0].Trim());
                    } 
                    catch (Exception e)
                    {
                        m_flags = 0;
                        MessageBox.Show(e.Message, "E8x");
                    }
                }
                if (items.Length > 1)
                {
                    try
                    {
                        // An unreadable width or height keeps the current one, so that side adds
                        // no font scaling.
                        w = int.Parse(items[1].Trim());
                    }
                    catch
                    {

                    }
                }
                if (items.Length > 2)
                {
                    try
                    {
                        h = int.Parse(items[2].Trim());
                    }
                    catch
                    {

                    }
                }

                if (items.Length > 3)
                {
                    try
                    {
                        // An unreadable colour becomes ARGB 0, fully transparent; the pen or brush
                        // is rebuilt either way.
                        this.clrPen = Color.FromArgb(int.Parse(items[3].Trim()));
                    }
                    catch
                    {
                        this.clrPen = Color.FromArgb(0);
                    }
                    m_pen.Dispose();
                    m_pen = new Pen(clrPen, 2);
                }
                if (items.Length > 4)
                {
                    try
                    {
                        this.clrFill = Color.FromArgb(int.Parse(items[4].Trim()));
                    }
                    catch
                    {
                        this.clrFill = Color.FromArgb(0);
                    }
                    m_shapeBrush.Dispose();
                    m_shapeBrush = new SolidBrush(clrFill);
                }
                if (items.Length > 5)
                {
                    try
                    {
                        this.clrText = Color.FromArgb(int.Parse(items[5].Trim()));
                    }
                    catch
                    {
                        this.clrText = Color.FromArgb(0);
                    }
                    m_textBrush.Dispose();
                    m_textBrush = new SolidBrush(clrText);
                }
                if (items.Length > 6)
                {
                    DeserializeFont(ref m_font, items[6].Trim());
                }
                // Exact comparison: any difference from the saved size rescales the font, provided
                // FLAG_SCALEFONT is set.
                if( w != Width || h != Height )
                {
                    ScaleFontFromSize(w, h);
                }
            }
        }

        /// <summary>
        /// Disposes the menu container first, then the GDI objects this control created, and hands
        /// over to the base class last.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                // The back buffer, pens, brushes and font are this control's own.
                if (m_graphics != null)
                    m_graphics.Dispose();
                m_pen.Dispose();
                m_blackPen.Dispose();
                m_grayPen.Dispose();
                m_shapeBrush.Dispose();
                m_textBrush.Dispose();
                m_font.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the context menu in order: Copy Picture, Embed Active Chart, Chart Properties, a
        /// separator and Cancel. Click handlers are attached in the constructor; Cancel has none,
        /// so choosing it only closes the menu.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem4 = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem1,
            this.toolStripMenuItem3,
            this.toolStripMenuItem4,
            this.toolStripSeparator1,
            this.toolStripMenuItem2});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(170, 98);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(169, 22);
            this.toolStripMenuItem1.Text = "Copy Picture";
            // 
            // toolStripMenuItem3
            // 
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Size = new System.Drawing.Size(169, 22);
            this.toolStripMenuItem3.Text = "Embed Active Chart";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(166, 6);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(169, 22);
            this.toolStripMenuItem2.Text = "Cancel";
            // 
            // toolStripMenuItem4
            // 
            this.toolStripMenuItem4.Name = "toolStripMenuItem4";
            this.toolStripMenuItem4.Size = new System.Drawing.Size(169, 22);
            this.toolStripMenuItem4.Text = "Chart Properties";
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
