/*
 * A Windows Forms control that shows a device picture in a docked PictureBox and treats each
 * ButtonLayout path in DeviceLayout as a key region that can be hovered, clicked and dropped on.
 * Mouse and drag events on the picture box are hit-tested against those paths and raised as region
 * events that carry the region's CID, or -1 when no region is hit. On every paint the host
 * describes each key through the RegionPaint event's ref parameters. The control then draws
 * highlight, block, restriction and macro overlays in Zoom mode, or rendered keycap legends in
 * Normal mode. Images are preloaded with AddImage and fetched by path with GetImage, and the
 * blocked and restricted key sets built during painting are what DragOver uses to refuse drops.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using MWLib;
using System.Text.RegularExpressions;

namespace ControlLib
{
    [ToolboxBitmap(typeof(ControlLib.ImageMap))]
    public class ImageMap : UserControl
    {
        #region Fields

        /// <summary>
        /// The control passes 0 as mousebutton for a left click and 2 for a right click, and passes
        /// -1 as cid when the click falls outside every region.
        /// </summary>
        public delegate void RegionClickDelegate(int cid, byte mousebutton);
        public delegate void RegionDoubleClickDelegate(int cid);
        /// <summary>
        /// pictureBox_DragDrop raises this with the target key's CID, -1 as the source, swap set to
        /// false, and the dropped file path or link text, which may be empty.
        /// </summary>
        public delegate void RegionDragDropDelegate(int sourceKeyCID, int destinationKeyCID, bool swap, string thislink);
        public delegate string RegionDragEnterDelegate(int Activeindex);
        [Category("Action")]
        public delegate string RegionDragOverDelegate(int Activeindex);
        [Category("Action")]
        public delegate string RegionMouseDownDelegate(int Activeindex);
        [Category("Action")]
        public delegate string RegionMouseLeaveDelegate(int Activeindex);
        /// <summary>
        /// The handler fills tooltipbody by reference; a non-empty result becomes the picture box
        /// tooltip, while an empty one leaves the current tooltip in place.
        /// </summary>
        public delegate void RegionMouseMoveDelegate(int cid, ref string tooltipbody);
        [Category("Action")]
        public delegate string RegionMouseUpDelegate(int Activeindex);
        [Category("Action")]
        public delegate void RegionPaintDelegate(int cid, ref string controlType, ref SortedDictionary<string, string> imageLib
            , ref List<Macro> macroSW, ref List<Macro> macroHW_scr, ref List<Macro> macroHW_dev, ref SortedList<int, bool> multikeys, ref SortedList<int, bool> multikeysHW
            , ref bool ProgWndOpen, ref bool Pressed, ref bool Virtualbutton, ref bool Selected, ref bool Restricted, ref bool Blocked, ref bool BlockedHW
            , ref string selectedLayer, ref string selectedApp, ref int rotate, ref Legend legendinfo);

        public delegate string RegionToolTipDrawDelegate(int Activeindex);

        [Category("Action")]
        public delegate string RegionToolTipPopupDelegate(int Activeindex);

        [Category("Action")]
        public event RegionClickDelegate RegionClick;

        [Category("Action")]
        public event RegionDoubleClickDelegate RegionDoubleClick;
        [Category("Action")]
        public event RegionDragDropDelegate RegionDragDrop;
        [Category("Action")]
        public event RegionMouseMoveDelegate RegionMouseMove;
        [Category("Action")]
        public event RegionPaintDelegate RegionPaint;

        /// <summary>
        /// Static, so one value is shared by every ImageMap; DragOver treats Offline as if every
        /// key were blocked and File as if every key were restricted.
        /// </summary>
        public static GUIMode guimode;

        /// <summary>
        /// Keys looked up in the imageLib dictionary that the RegionPaint handler fills; each value
        /// is an image path that must already be loaded through AddImage, because GetImage resolves
        /// it against DeviceImages.
        /// </summary>
        const string ButtonSelected = "Default_over";
        const string ButtonProgrammedForSelectedScope = "Default_scope";
        const string ButtonProgrammed = "Default_full";

        /// <summary>
        /// These keys pick indicator images, and DrawImg also compares its macroIcon argument
        /// against them to choose the slot where the small icon is placed on the key.
        /// </summary>
        const string SWMacroExist = "SWMacro";
        const string HWMacroExistInDevice = "HWMacroDev";
        const string HWMacroExistInScript = "HWMacroScr";
        const string RestrictedKey = "restricted";

        /// <summary>
        /// Conflict variants of the hardware indicators; DrawImg places each one in the same slot
        /// as its plain counterpart.
        /// </summary>
        const string HWMacroExistInDevice_c = "HWMacroDev_conflict";
        const string HWMacroExistInScript_c = "HWMacroScr_conflict";

        /// <summary>
        /// Region list in hit-test order: getActiveIndexAtPoint returns the first path containing
        /// the point, so an earlier region wins where paths overlap, and activeIndex and drag
        /// indexes refer to positions in this list.
        /// </summary>
        public List<ButtonLayout> DeviceLayout = new List<ButtonLayout>();
        /// <summary>
        /// Holds every image added through AddImage; GetImage searches it by exact path string, so
        /// images are loaded once and shared across paints.
        /// </summary>
        private List<XImage> DeviceImages = new List<XImage>();
        /// <summary>
        /// Filled in a fixed order by AddImage and read by position 0 to 7 in DisplayLegendOnKey,
        /// so that order and the key-type names there must stay matched.
        /// </summary>
        List<Image> keycapimages = new List<Image>();

        /// <summary>
        /// These sets are cleared and rebuilt by pictureBox_Paint, so they reflect the most recent
        /// paint; DragOver reads them to refuse drops.
        /// </summary>
        private Dictionary<int, bool> restrictedKeys = new Dictionary<int, bool>();
        private Dictionary<int, bool> blockedKeys = new Dictionary<int, bool>();
        private Dictionary<int, bool> wholeKeys = new Dictionary<int, bool>();

        /// <summary>
        /// Cleared by MouseUp and read by the mouse-down timer, which replays the last MouseDown
        /// arguments only while this flag is set.
        /// </summary>
        private bool mouseDown;
        private MouseEventArgs lastMouseDownEventArgs;
        private PictureBox pbox;
        private PictureBoxSizeMode sizeMode;
        private ToolTip _toolTip;
        /// <summary>
        /// Created from the picture box handle in the constructor and kept for the control's
        /// lifetime; hit-testing passes it to GraphicsPath.IsVisible, and ClearGraphics clears
        /// through it.
        /// </summary>
        private Graphics _graphics;

        private PictureBox pictureBox;
        private System.Windows.Forms.Timer timerMouseDown;
        private System.ComponentModel.IContainer components;

        // deck diagram to be dragged for remap/swap
        public int DragFrom = -1;
        public int DragTo;
        public bool SwichSet = false;
        /// <summary>
        /// Matched as a substring against the drag data's format names by ContainsDataFormat, not
        /// as an exact format name.
        /// </summary>
        string MacroDataFormat = "ControlLib.ButtonData+Macro";
        #endregion Fields

        #region Constructors

        public ImageMap()
        {
            // InitializeComponent already assigns components, so the null-coalescing assignment
            // below leaves it alone, and the tooltip joins the same container that Dispose
            // releases.
            InitializeComponent();

            components ??= new System.ComponentModel.Container();

            _toolTip = new ToolTip(components);
            _toolTip.AutoPopDelay = 5000;
            _toolTip.InitialDelay = 100;
            _toolTip.ReshowDelay = 50;
            // Owner drawing routes sizing through toolTip_Popup and painting through toolTip_Draw,
            // which is how the static tooltip fonts and brushes take effect.
            _toolTip.OwnerDraw = true;
            _toolTip.Draw += new DrawToolTipEventHandler(this.toolTip_Draw);
            _toolTip.Popup += new PopupEventHandler(this.toolTip_Popup);

            // This reads pictureBox.Handle, so it has to follow InitializeComponent; reading the
            // handle also forces the picture box window to be created here.
            _graphics = Graphics.FromHwnd(pictureBox.Handle);

            // The fonts are static, so constructing any ImageMap resets the tooltip and zoom fonts
            // for every instance to the Arial defaults; custom fonts must be assigned after
            // construction.
            tooltipFont = tooltipFontDef;
            tooltipTitleFont = tooltipTitleFontDef;
            ZoomViewFont = ZoomViewFontDef;
        }
        #endregion Constructors

        /// <summary>
        /// Disposes the container, which releases the timer and tooltip registered with it, before
        /// the base control disposes its children.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Docks the picture box to fill the control at (0,0), so the control's client coordinates
        /// equal the picture box's; this is why handlers can call this.PointToClient. It also
        /// enables dropping, wires every mouse and drag handler, and sets the mouse-down timer to
        /// 1000 ms.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.timerMouseDown = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox
            // 
            this.pictureBox.AllowDrop = true;
            this.pictureBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBox.Location = new System.Drawing.Point(0, 0);
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.Size = new System.Drawing.Size(5, 5);
            this.pictureBox.TabIndex = 0;
            this.pictureBox.TabStop = false;
            this.pictureBox.DragDrop += new System.Windows.Forms.DragEventHandler(this.pictureBox_DragDrop);
            this.pictureBox.DragEnter += new System.Windows.Forms.DragEventHandler(this.pictureBox_DragEnter);
            this.pictureBox.DragOver += new System.Windows.Forms.DragEventHandler(this.pictureBox_DragOver);
            this.pictureBox.Paint += new System.Windows.Forms.PaintEventHandler(this.pictureBox_Paint);
            this.pictureBox.MouseClick += new System.Windows.Forms.MouseEventHandler(this.pictureBox_MouseClick);
            this.pictureBox.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.pictureBox_MouseDoubleClick);
            this.pictureBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBox_MouseDown);
            this.pictureBox.MouseLeave += new System.EventHandler(this.pictureBox_MouseLeave);
            this.pictureBox.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pictureBox_MouseMove);
            this.pictureBox.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictureBox_MouseUp);
            // 
            // timerMouseDown
            // 
            this.timerMouseDown.Interval = 1000;
            this.timerMouseDown.Tick += new System.EventHandler(this.timerMouseDown_Tick);
            // 
            // ImageMap
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pictureBox);
            this.Name = "ImageMap";
            this.Size = new System.Drawing.Size(5, 5);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Passes straight through to the picture box; only the picture changes, and the
        /// DeviceLayout paths stay as they are.
        /// </summary>
        [System.ComponentModel.Category("Appearance")]
        public Image Image
        {
            get { return pictureBox.Image; }
            set { pictureBox.Image = value; }
        }

        /// <summary>
        /// Paint uses this mode to choose its drawing: Zoom draws state overlays, Normal draws
        /// keycap legends, and other modes draw only grouped keycaps.
        /// </summary>
        [System.ComponentModel.Category("Appearance")]
        public PictureBoxSizeMode SizeMode
        {
            get { return pictureBox.SizeMode; }
            set { pictureBox.SizeMode = value; }
        }
        #endregion Properties

        #region Methods

        /// <summary>
        /// Call this before loading a new image set: AddImage fills keycapimages only when the list
        /// reaches exactly 18 entries, so a list that is not reset makes the later count miss 18.
        /// </summary>
        public void ImagesInitialize()
        {
            DeviceImages = new List<XImage>();
            keycapimages.Clear();
        }

        /// <summary>
        /// Appends one image to DeviceImages, and once 18 are present builds the eight-entry keycap
        /// list that DisplayLegendOnKey indexes.
        /// </summary>
        public void AddImage(string imgPath)
        {
            DeviceImages.Add(new XImage(imgPath));

            // Runs only on the add that makes the count exactly 18. Each loop appends the first
            // path containing its file name, so if one file is absent the later entries shift
            // down: with no tall image, the quad image lands at index 2.
            if (DeviceImages.Count == 18)
            {
                for (int c = 0; c < DeviceImages.Count; c++)
                {
                    if (DeviceImages[c].ImagePath.Contains("\\single.png"))
                    {
                        keycapimages.Add(GetImage(DeviceImages[c].ImagePath));
                        break;
                    }
                }
                for (int c = 0; c < DeviceImages.Count; c++)
                {
                    if (DeviceImages[c].ImagePath.Contains("\\widekey.png"))
                    {
                        keycapimages.Add(GetImage(DeviceImages[c].ImagePath));
                        break;
                    }
                }
                for (int c = 0; c < DeviceImages.Count; c++)
                {
                    if (DeviceImages[c].ImagePath.Contains("\\tallkey.png"))
                    {
                        keycapimages.Add(GetImage(DeviceImages[c].ImagePath));
                        break;
                    }
                }
                for (int c = 0; c < DeviceImages.Count; c++)
                {
                    if (DeviceImages[c].ImagePath.Contains("\\quadkey.png"))
                    {
                        keycapimages.Add(GetImage(DeviceImages[c].ImagePath));
                        break;
                    }
                }
                for (int c = 0; c < DeviceImages.Count; c++)
                {
                    if (DeviceImages[c].ImagePath.Contains("\\singlenev3.png"))
                    {
                        keycapimages.Add(GetImage(DeviceImages[c].ImagePath));
                        break;
                    }
                }
                for (int c = 0; c < DeviceImages.Count; c++)
                {
                    if (DeviceImages[c].ImagePath.Contains("\\widenevwear.png"))
                    {
                        keycapimages.Add(GetImage(DeviceImages[c].ImagePath));
                        break;
                    }
                }
                for (int c = 0; c < DeviceImages.Count; c++)
                {
                    if (DeviceImages[c].ImagePath.Contains("\\tallnevwear.png"))
                    {
                        keycapimages.Add(GetImage(DeviceImages[c].ImagePath));
                        break;
                    }
                }
                for (int c = 0; c < DeviceImages.Count; c++)
                {
                    if (DeviceImages[c].ImagePath.Contains("\\quadnevwear.png"))
                    {
                        keycapimages.Add(GetImage(DeviceImages[c].ImagePath));
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Exact, case-sensitive path match over DeviceImages; First throws
        /// InvalidOperationException when the path was never added. The returned Image is the
        /// shared cached instance, so callers must not dispose it.
        /// </summary>
        public Image GetImage(string imgPath)
        {
            return DeviceImages.Where(
                p => p.ImagePath == imgPath)
                .Select(p => new { p.Image })
                .First()
                .Image;
        }

        /// <summary>
        /// Repaints on every move, then hit-tests the cursor. RegionMouseMove fires only when the
        /// pointer enters a different region than last time, so the host can supply a tooltip once
        /// per region rather than once per pixel.
        /// </summary>
        private void pictureBox_MouseMove(object sender, MouseEventArgs e)
        {
            string MoveMsg = "";
            // update the display    

            PaintUpdate();

            int index = getActiveIndexAtPoint(new Point(e.X, e.Y));
            if (index > -1)
            {
                ButtonLayout bdata = DeviceLayout[index];

                pictureBox.Cursor = System.Windows.Forms.Cursors.Hand;
                // activeIndex still holds the previous move's index here, so this test is true
                // only on region changes.
                if (activeIndex != index)
                {
                    RegionMouseMove?.Invoke(bdata.CID, ref MoveMsg);

                    // An empty result leaves whatever tooltip text was set before, so the previous
                    // region's tip can remain.
                    if (!string.IsNullOrEmpty(MoveMsg))
                    {
                        // set the new tooltip text for this region
                        KeyToolTipDisplay(MoveMsg, "");
                    }
                }
            }
            else
            {
                pictureBox.Cursor = System.Windows.Forms.Cursors.Default;
                // Leaving all regions removes the tooltip entirely, so a later region entry starts
                // with no text until the host supplies some.
                _toolTip.RemoveAll();
            }
            // Stored for the click handlers, which use this cached index instead of hit-testing
            // again when it is not -1.
            activeIndex = index;

        }
        /// <summary>
        /// The title is replaced only when a non-empty title is given, so an earlier title stays on
        /// later tooltips that are shown with an empty title.
        /// </summary>
        public void KeyToolTipDisplay(string Caption, string title)
        {
            if (!string.IsNullOrEmpty(title))
                _toolTip.ToolTipTitle = title;

            _toolTip.SetToolTip(pictureBox, Caption);
        }
        #endregion Methods

        /// <summary>
        /// Widens the owner-drawn tooltip to the wider of title and body, both measured with
        /// tooltipFont, plus 8 pixels, and adds 4 pixels to the default height to leave room for
        /// the custom layout in toolTip_Draw.
        /// </summary>
        private void toolTip_Popup(object sender, PopupEventArgs e)
        {
            _toolTip.GetToolTip(pictureBox);
            System.Windows.Forms.ToolTip toolTip = (System.Windows.Forms.ToolTip)sender;

            string toolTipText = toolTip.GetToolTip(pictureBox);

            Size titleSize = TextRenderer.MeasureText(toolTip.ToolTipTitle, tooltipFont);
            Size mainTextSize = TextRenderer.MeasureText(toolTipText, tooltipFont);

            int max = Math.Max(mainTextSize.Width, titleSize.Width);
            e.ToolTipSize = new Size(max + 8, e.ToolTipSize.Height + 4);
        }

        /// <summary>
        /// Paints the title at x 8, y 3 in the bold title font, then the body 15 pixels lower, or
        /// at y 3 when there is no title.
        /// </summary>
        private void toolTip_Draw(object sender, DrawToolTipEventArgs e)
        {
            string title = ((System.Windows.Forms.ToolTip)sender).ToolTipTitle;
            float currY = 3;

            e.DrawBackground();
            e.DrawBorder();

            if (!string.IsNullOrEmpty(title))
            {
                e.Graphics.DrawString(title, tooltipTitleFont, tooltipTitleBrush, 8, currY);
                currY += 15;
            }

            if (!string.IsNullOrEmpty(e.ToolTipText))
                e.Graphics.DrawString(e.ToolTipText, tooltipFont, tooltipBrush, 8, currY);
        }

        private string ToolTipBodyTrim(string s)
        {
            s = s.Trim();
            return s;
        }

        /// <summary>
        /// Only invalidates, which queues pictureBox_Paint; every key's state is then requested
        /// again from RegionPaint.
        /// </summary>
        public void PaintUpdate()
        {
            pictureBox.Invalidate();
        }

        /// <summary>
        /// Emptying DeviceLayout removes every region, so later paints draw no overlays and
        /// hit-testing returns -1; any exception is shown in a message box rather than thrown.
        /// </summary>
        public void ClearGraphics()
        {
            try
            {
                DeviceLayout.Clear();

                _graphics.Clear(Color.Transparent);
                PaintUpdate();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }

        }
        /// <summary>
        /// Each output dimension is truncated to an int and kept at least 1 pixel: a 10x4 bitmap
        /// scaled by 0.1 gives 1x1, since 1.0 and 0.4 both become 1. Image property items are then
        /// copied onto the new bitmap.
        /// </summary>
        public Bitmap Scale(Bitmap Bitmap, double ScaleFactor)
        {
            var scaleWidth = (int)Math.Max(Bitmap.Width * ScaleFactor, 1.0);
            var scaleHeight = (int)Math.Max(Bitmap.Height * ScaleFactor, 1.0);

            var scaledBitmap = new Bitmap(scaleWidth, scaleHeight);
            using (var graph = Graphics.FromImage(scaledBitmap))
            {
                graph.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                graph.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                graph.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                graph.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                graph.DrawImage(Bitmap, new Rectangle(0, 0, scaleWidth, scaleHeight), new Rectangle(0, 0, Bitmap.Width, Bitmap.Height), GraphicsUnit.Pixel);
            }

            // Copy EXIF data of the original image to scaled image
            foreach (PropertyItem prop in Bitmap.PropertyItems)
            {
                scaledBitmap.SetPropertyItem(prop);
            }

            return scaledBitmap;
        }

        /// <summary>
        /// Measures two boxes: the bounds of the first region only (boundW, boundH) and the union
        /// of all regions (w, h). Images are drawn at the first region's size, centred on the
        /// union. Example: regions spanning x 0 to 50 and 50 to 100 give boundW 50, w 100, so
        /// correctedminx is 0 + 50 - 25 = 25.
        /// </summary>
        private void DrawImg(Graphics g, Image image, List<ButtonLayout> bdata, string macroIcon, string info)
        {
            SolidBrush sbrush = null;
            List<float> listx = new List<float>();
            List<float> listy = new List<float>();
            List<float> listbx = new List<float>();
            List<float> listby = new List<float>();
            // When the first region has no path points, nothing is drawn for the whole group.
            if (bdata[0].PathData.PointCount <= 0)
            {
                return;
            }
            foreach (PointF p in bdata[0].PathData.PathPoints)
            {
                listbx.Add(p.X);
                listby.Add(p.Y);
            }
            float boundXmax = Util.MaxValue(listbx);
            float boundXmin = Util.MinValue(listbx);
            float boundYmax = Util.MaxValue(listby);
            float boundYmin = Util.MinValue(listby);

            float boundH = boundYmax - boundYmin;
            float boundW = boundXmax - boundXmin;

            foreach (ButtonLayout bd in bdata)
            {
                foreach (PointF p in bd.PathData.PathPoints)
                {
                    listx.Add(p.X);
                    listy.Add(p.Y);
                }
            }

            float xmax = Util.MaxValue(listx);
            float xmin = Util.MinValue(listx);
            float ymax = Util.MaxValue(listy);
            float ymin = Util.MinValue(listy);

            float h = ymax - ymin;
            float w = xmax - xmin;

            // correction for button transparent parts
            // finding nearest value
            float correctedminx = 0;
            float correctedminy = 0;

            correctedminx = xmin+w/2-boundW/2;
            correctedminy = ymin+h/2-boundH/2;

            // With no macroIcon, either the image covers the whole key box or, with no image, info
            // picks a translucent or solid fill.
            if (string.IsNullOrEmpty(macroIcon))
            {
                if (image != null)
                {
                    g.DrawImage(image, correctedminx, correctedminy, boundW, boundH);
                }
                else
                {
                    // info chooses the fill: "selected" is half-transparent blue, "blocked" is
                    // opaque black, and "selected-blocked" is a darker, mostly opaque blue.
                    if (info.Equals("selected"))
                    {
                        // 50% of blue
                        sbrush = new SolidBrush(Color.FromArgb(128, 0, 0, 255));
                    }
                    else if (info.Equals("blocked"))
                    {
                        sbrush = new SolidBrush(Color.Black);
                    }
                    else if (info.Equals("selected-blocked"))
                    {
                        sbrush = new SolidBrush(Color.FromArgb(200, 0, 0, 90));
                    }

                    // A single key fills its own bounds, while a group fills the whole union box
                    // so the combined key is covered.
                    if (bdata.Count() == 1)
                    {
                        g.FillRectangle(sbrush, correctedminx, correctedminy, boundW, boundH);
                    }
                    else if (bdata.Count() > 1)
                    {
                        g.FillRectangle(sbrush, xmin, ymin, w, h);
                    }

                }
            }
            else
            {
                #region display macro indicators

                // indicator button size factor
                float mbpd = 0.1f;
                // indicator button factor
                float mb = 1.0f;

                // indicator button alignment factor
                float mbx1 = 0.0f;

                // Indicator size starts at the image's own size and is shrunk below only when
                // three icons would not fit with the minimum gap.
                float imagew = image.Width;
                float imageh = image.Height;

                // mbx1 is each of the four gaps as a fraction of key width around three icons in a
                // row. Below 10 percent, the gaps are fixed at 10 percent and icons shrink to fill
                // the remaining 60 percent. Example: width 100 and icon 30 give 10/400 = 0.025, so
                // mb = 0.6*100/90 ≈ 0.667 and icons are 20 wide.
                mbx1 = (boundW - 3 * image.Width) / (4 * boundW);
                if (mbx1 < mbpd)
                {
                    mbx1 = mbpd;
                    mb = (1.0f - 4 * mbpd) * boundW / (3 * image.Width);
                    imagew = imagew * mb;
                    imageh = imageh * mb;
                }

                // The left edges of the three indicator slots, each past one more icon and one
                // more gap; with the example above they are 10, 40 and 70 from the key's left
                // edge.
                float mbimagew1 = correctedminx + (float)(boundW * mbx1);                    
                float mbimagew2 = correctedminx + (image.Width*mb) + (float)(2.0f * boundW * mbx1);                    
                float mbimagew3 = correctedminx + (2* image.Width * mb) + (float)(3.0f * boundW * mbx1);                    

                // The top row sits one gap below the key's top, and the bottom row ends one gap
                // above the key's bottom edge.
                float mbimageh1 = correctedminy + (float)(boundH * mbx1);                    
                float mbimageh2 = correctedminy + boundH - (float)(boundH * mbx1) - imageh;                    

                // Slot mapping: software macro top left, device hardware macro top middle, script
                // hardware macro top right, restricted mark bottom left; other macroIcon values
                // draw nothing.
                if (macroIcon == SWMacroExist)
                {
                    g.DrawImage(image, mbimagew1, mbimageh1, imagew, imageh);
                }
                else if (macroIcon == HWMacroExistInDevice || macroIcon == HWMacroExistInDevice_c)
                {
                    g.DrawImage(image, mbimagew2, mbimageh1, imagew, imageh);
                }
                else if (macroIcon == HWMacroExistInScript || macroIcon == HWMacroExistInScript_c)
                {
                    g.DrawImage(image, mbimagew3, mbimageh1, imagew, imageh);
                }
                else if (macroIcon == RestrictedKey)
                {
                    g.DrawImage(image, mbimagew1, mbimageh2, imagew, imageh);
                }
                #endregion
            }

            if (sbrush != null)
                sbrush.Dispose();
        }

        /// <summary>
        /// Returns true at the first macro that has elements or whose Hex passes a rule; a null or
        /// empty list gives false. Hex rules: containing "AA 01" needs a trimmed length above 11,
        /// containing "AA 03" needs above 17, and any other non-empty value counts unless it is
        /// exactly "AA 02".
        /// </summary>
        public static bool MacroExists(List<Macro> macroList)
        {
            if (macroList == null)
            {
                return false;
            }
            foreach (Macro macro in macroList)
            {
                if (macro.MacroElements.Count() > 0)
                {
                    return true;
                }
                else
                {
                    if (macro.Hex.ToUpper().Contains("AA 01") && macro.Hex.Trim().Count() > 11)
                    {
                        return true;
                    }
                    else if (macro.Hex.ToUpper().Contains("AA 03") && macro.Hex.Trim().Count() > 17)
                    {
                        return true;
                    }
                    else if (!string.IsNullOrEmpty(macro.Hex) && macro.Hex != "AA 02" && !macro.Hex.Contains("AA 01") && !macro.Hex.Contains("AA 03"))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Sets high-quality smoothing, pixel offset, compositing and bicubic interpolation on the
        /// given Graphics and returns that same object, not a copy.
        /// </summary>
        private Graphics GraphicsHighQ(Graphics g)
        {
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
            g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            return g;
        }
        /// <summary>
        /// For each region, asks the host for that key's state through RegionPaint, then draws in
        /// layers. Grouped keycaps come first; in Zoom mode, overlays follow in order: highlight,
        /// block or selection fill, virtual button, restricted mark, programmed background, then
        /// macro indicators. Normal mode draws legends instead. Later layers paint over earlier
        /// ones.
        /// </summary>
        private void pictureBox_Paint(object sender, PaintEventArgs e)
        {
            // The picture box size mode is cached in a field because ApplyBlockerMultiKeysHWicons
            // reads sizeMode rather than the property.
            pbox = (PictureBox)sender;
            sizeMode = pbox.SizeMode;

            Graphics g = GraphicsHighQ(e.Graphics);

            // Cleared before the loop so the sets hold only keys reported blocked or restricted in
            // this paint, which is what DragOver checks.
            blockedKeys.Clear();
            restrictedKeys.Clear();
            wholeKeys.Clear();

            foreach (ButtonLayout bdata in DeviceLayout)
            {
                // Fresh locals for each key keep one key's state from leaking into the next when
                // the handler leaves a value untouched.
                SortedDictionary<string, string> imageLib = new SortedDictionary<string, string>();
                List<Macro> macroSW = new List<Macro>();
                List<Macro> macroHW_scr = new List<Macro>();
                List<Macro> macroHW_dev = new List<Macro>();
                SortedList<int, bool> multikeys = new SortedList<int, bool>();
                SortedList<int, bool> multikeysHW = new SortedList<int, bool>();
                Legend legendinfo = new Legend();

                string controlType = "";
                string selectedLayer = "";
                string selectedApp = "";

                bool ProgWndOpen = false, Pressed = false, Virtualbutton = false;
                bool Selected = false, Restricted = false, Blocked = false, BlockedHW = false;
                int rotate = 0;

                // With no subscriber every value stays at its default, controlType stays empty,
                // and the button branch below is skipped for all keys.
                RegionPaint?.Invoke(bdata.CID, ref controlType, ref imageLib, ref macroSW, ref macroHW_scr, ref macroHW_dev, ref multikeys, ref multikeysHW
                    , ref ProgWndOpen, ref Pressed, ref Virtualbutton, ref Selected, ref Restricted, ref Blocked, ref BlockedHW
                    , ref selectedLayer, ref selectedApp, ref rotate, ref legendinfo);

                if (controlType == "button")
                {
                    List<ButtonLayout> multikArr = new List<ButtonLayout>();

                    #region keys with same data
                    // multikeys lists the CIDs drawn as one large key; its value is true for the
                    // member that draws the group. Members are collected in multikeys key order,
                    // taking the first DeviceLayout match per CID. When the group is non-empty,
                    // the current CID must be a key of multikeys or the indexer throws.
                    if (multikeys.Count() > 0)
                    {
                        foreach (int cid in multikeys.Keys)
                        {
                            foreach (ButtonLayout bd in DeviceLayout)
                            {
                                if (bd.CID == cid)
                                {
                                    multikArr.Add(bd);                                    
                                    break;
                                }
                            }
                        }

                        if (multikArr.Count() > 0 && multikeys[bdata.CID])
                        {
                            // The combined keycap is drawn first so that the state overlays below
                            // land on top of it.
                            DrawMultiKey(g, multikArr, imageLib, rotate, legendinfo.KeyCapType);
                        }
                    }
                    #endregion

                    if (sizeMode == PictureBoxSizeMode.Zoom)
                    {
                        #region sizemode.zoom
                        // The highlight image is drawn while the programming window is open or the
                        // key is pressed; a grouped key draws it only from the member flagged
                        // true.
                        if ((ProgWndOpen||Pressed) && imageLib.ContainsKey(ButtonSelected) && imageLib[ButtonSelected] != null)
                        {
                            Image imgS = GetImage(imageLib[ButtonSelected]);
                                                        
                            if (multikArr.Count() == 0)
                            {
                                DrawImg(g, imgS, new List<ButtonLayout>() { bdata }, null, null);
                            }
                            else if (multikArr.Count() > 0 && multikeys[bdata.CID])
                            {                                
                                DrawImg(g, imgS, multikArr, null, null);
                            }
                        }

                        // Blocked keys are recorded for DragOver, and the fill colour depends on
                        // selection: both flags give the dark fill, selection alone gives the blue
                        // tint, and blocked alone gives solid black.
                        if (Blocked & Selected)
                        {
                            if (!blockedKeys.ContainsKey(bdata.CID))
                            {
                                blockedKeys.Add(bdata.CID, true);
                            }
                            if (multikArr.Count() == 0)
                            {
                                DrawImg(g, null, new List<ButtonLayout>() { bdata }, null, "selected-blocked");
                            }
                            else if (multikArr.Count() > 0 && multikeys[bdata.CID])
                            {
                                DrawImg(g, null, multikArr, null, "selected-blocked");
                            }
                        }
                        else if (!Blocked & Selected)
                        {
                            if (multikArr.Count() == 0)
                            {
                                DrawImg(g, null, new List<ButtonLayout>() { bdata }, null, "selected");
                            }
                            else if (multikArr.Count() > 0 && multikeys[bdata.CID])
                            {
                                DrawImg(g, null, multikArr, null, "selected");
                            }
                        }
                        else if (Blocked & !Selected)
                        {
                            if (!blockedKeys.ContainsKey(bdata.CID))
                            {
                                blockedKeys.Add(bdata.CID, true);
                            }
                            if (multikArr.Count() == 0)
                            {
                                DrawImg(g, null, new List<ButtonLayout>() { bdata }, null, "blocked");
                            }
                            else if (multikArr.Count() > 0 && multikeys[bdata.CID])
                            {
                                DrawImg(g, null, multikArr, null, "blocked");
                            }
                        }

                        // Virtual buttons draw over their own region only, not the group: the
                        // highlight image while the programming window is open, otherwise the
                        // "Default" image.
                        if (Virtualbutton)
                        {
                            if (ProgWndOpen)
                            {
                                if (imageLib.ContainsKey(ButtonSelected) && imageLib[ButtonSelected] != null)
                                {
                                    Image imgS = GetImage(imageLib[ButtonSelected]);
                                    DrawImg(g, imgS, new List<ButtonLayout>() { bdata }, null, null);
                                }
                            }
                            else
                            {
                                if (imageLib.ContainsKey("Default") && imageLib["Default"] != null)
                                {
                                    Image imgD = GetImage(imageLib["Default"]);
                                    DrawImg(g, imgD, new List<ButtonLayout>() { bdata }, null, null);
                                }
                            }
                        }

                        // A key enters restrictedKeys only when it is restricted and imageLib also
                        // has a restricted image, so without that image DragOver does not treat
                        // the key as restricted.
                        if (Restricted && imageLib.ContainsKey(RestrictedKey) && imageLib[RestrictedKey] != null)
                        {
                            if (!restrictedKeys.ContainsKey(bdata.CID))
                            {
                                restrictedKeys.Add(bdata.CID, true);
                            }
                            Image imgR = GetImage(imageLib[RestrictedKey]);

                            if (multikArr.Count() == 0)
                            {
                                DrawImg(g, imgR, new List<ButtonLayout>() { bdata }, RestrictedKey, null);
                            }
                            else if (multikArr.Count() > 0 && multikeys[bdata.CID])
                            {
                                DrawImg(g, imgR, multikArr, RestrictedKey, null);
                            }
                        }

                        // Macro decoration is skipped while the key is virtual, pressed or being
                        // programmed, so those states show their own images instead.
                        if ((MacroExists(macroSW) || MacroExists(macroHW_scr) || MacroExists(macroHW_dev)) && !(Virtualbutton || ProgWndOpen || Pressed))
                        {

                            bool bSW = false, bHW_scr = false, bHW_dev = false;
                            bool bequalscript = false;
                            bool bScopeMacro = false;

                            if (MacroExists(macroSW)) { bSW = true; }
                            if (MacroExists(macroHW_scr)) { bHW_scr = true; }
                            if (MacroExists(macroHW_dev)) { bHW_dev = true; }

                            // When both hardware lists have macros, bequalscript records whether
                            // the script and device copies match pair by pair with IsMacroSame. It
                            // is set only when every pair matches, and it decides plain versus
                            // conflict indicators below.
                            if (bHW_scr & bHW_dev)
                            {
                                if (macroHW_scr.Count == macroHW_dev.Count)
                                {
                                    int ccount = macroHW_scr.Count;
                                    List<bool> sameMacros = new List<bool>();
                                    for (int i = 0; i < ccount; i++)
                                    {
                                        if (IsMacroSame(macroHW_scr[i], macroHW_dev[i]))
                                        {
                                            sameMacros.Add(true);
                                        }
                                    }
                                    if (sameMacros.Count == ccount)
                                    {
                                        bequalscript = true;
                                    }
                                }
                                else if (multikeys.Count() > 0 && macroHW_dev.Count > macroHW_scr.Count)
                                {
                                    int ccount = macroHW_scr.Count;
                                    List<bool> sameMacros = new List<bool>();
                                    for (int i = 0; i < ccount; i++)
                                    {
                                        if (IsMacroSame(macroHW_scr[i], macroHW_dev[i + 1]))
                                        {
                                            sameMacros.Add(true);
                                        }
                                    }
                                    if (sameMacros.Count == ccount)
                                    {
                                        bequalscript = true;
                                    }
                                }
                            }

                            // bScopeMacro becomes true when any software or script hardware macro
                            // belongs to the currently selected layer and application, compared by
                            // display name and process name.
                            if (bSW == true)
                            {
                                foreach (Macro macro in macroSW)
                                {
                                    if (macro.Layer.DisplayName.Equals(selectedLayer) && macro.App.ProcessName.Equals(selectedApp))
                                    {
                                        bScopeMacro = true;
                                        break;
                                    }
                                }
                            }
                            if (bHW_scr == true)
                            {
                                foreach (Macro macro in macroHW_scr)
                                {
                                    if (macro.Layer.DisplayName.Equals(selectedLayer) && macro.App.ProcessName.Equals(selectedApp))
                                    {
                                        bScopeMacro = true;
                                        break;
                                    }
                                }
                            }

                            // The programmed background is the full variant when no macro is in
                            // the selected scope and the scope variant otherwise; with neither
                            // image present, nothing is drawn here.
                            Image imgMc = null;
                            if (!bScopeMacro)
                            {
                                if (imageLib.ContainsKey(ButtonProgrammed) && imageLib[ButtonProgrammed] != null)
                                {
                                    imgMc = GetImage(imageLib[ButtonProgrammed]);
                                }
                            }
                            else if (bScopeMacro)
                            {
                                if (imageLib.ContainsKey(ButtonProgrammedForSelectedScope) && imageLib[ButtonProgrammedForSelectedScope] != null)
                                {
                                    imgMc = GetImage(imageLib[ButtonProgrammedForSelectedScope]);
                                }
                            }
                            if (imgMc != null)
                            {
                                if (multikArr.Count() == 0)
                                {
                                    DrawImg(g, imgMc, new List<ButtonLayout>() { bdata }, null, null);
                                }
                                else if (multikArr.Count() > 0 && multikeys[bdata.CID])
                                {
                                    DrawImg(g, imgMc, multikArr, null, null);
                                }
                            }

                            // The software indicator goes in the top-left slot whenever a software
                            // macro exists, whatever the hardware state.
                            if (bSW == true && imageLib.ContainsKey(SWMacroExist) && imageLib[SWMacroExist] != null)
                            {
                                imgMc = GetImage(imageLib[SWMacroExist]);

                                if (multikArr.Count() == 0)
                                {
                                    DrawImg(g, imgMc, new List<ButtonLayout>() { bdata }, SWMacroExist, null);
                                }
                                else if (multikArr.Count() > 0 && multikeys[bdata.CID])
                                {
                                    DrawImg(g, imgMc, multikArr, SWMacroExist, null);
                                }
                            }

                            // Script-only hardware macros draw the script conflict image, placed
                            // in the top-right script slot.
                            if (bHW_scr == true && !bHW_dev && imageLib.ContainsKey(HWMacroExistInScript_c) && imageLib[HWMacroExistInScript_c] != null)
                            {
                                imgMc = GetImage(imageLib[HWMacroExistInScript_c]);

                                if (multikArr.Count() == 0)
                                {
                                    DrawImg(g, imgMc, new List<ButtonLayout>() { bdata }, HWMacroExistInScript, null);                                    
                                }
                                else if (multikArr.Count() > 0 && multikeys[bdata.CID])
                                {
                                    DrawImg(g, imgMc, multikArr, HWMacroExistInScript, null);
                                }
                            }

                            // Device-only hardware macros draw the device conflict image in the
                            // middle slot.
                            if (!bHW_scr && bHW_dev)
                            {
                                if (imageLib.ContainsKey(HWMacroExistInDevice_c) && imageLib[HWMacroExistInDevice_c] != null)
                                {
                                    imgMc = GetImage(imageLib[HWMacroExistInDevice_c]);

                                    if (multikArr.Count() == 0)
                                    {
                                        DrawImg(g, imgMc, new List<ButtonLayout>() { bdata }, HWMacroExistInDevice, null);
                                    }
                                    else if (multikArr.Count() > 0 && multikeys[bdata.CID])
                                    {
                                        DrawImg(g, imgMc, multikArr, HWMacroExistInDevice, null);
                                    }
                                }
                            }
                            else if (bHW_scr && bHW_dev & bequalscript)
                            {
                                if (imageLib.ContainsKey(HWMacroExistInScript) && imageLib[HWMacroExistInScript] != null)
                                {
                                    imgMc = GetImage(imageLib[HWMacroExistInScript]);
                                    if (multikArr.Count() == 0)
                                    {
                                        DrawImg(g, imgMc, new List<ButtonLayout>() { bdata }, HWMacroExistInScript, null);
                                    }
                                    else if (multikArr.Count() > 0 && multikeys[bdata.CID])
                                    {
                                        DrawImg(g, imgMc, multikArr, HWMacroExistInScript, null);
                                    }
                                }
                                if (imageLib.ContainsKey(HWMacroExistInDevice) && imageLib[HWMacroExistInDevice] != null)
                                {
                                    imgMc = GetImage(imageLib[HWMacroExistInDevice]);

                                    if (multikArr.Count() == 0)
                                    {
                                        DrawImg(g, imgMc, new List<ButtonLayout>() { bdata }, HWMacroExistInDevice, null);
                                    }
                                    else if (multikArr.Count() > 0 && multikeys[bdata.CID])
                                    {
                                        DrawImg(g, imgMc, multikArr, HWMacroExistInDevice, null);
                                    }
                                }
                            }
                            else if (bHW_scr && bHW_dev & !bequalscript)
                            {
                                if (imageLib.ContainsKey(HWMacroExistInScript_c) && imageLib[HWMacroExistInScript_c] != null)
                                {
                                    imgMc = GetImage(imageLib[HWMacroExistInScript_c]);

                                    if (multikArr.Count() == 0)
                                    {
                                        DrawImg(g, imgMc, new List<ButtonLayout>() { bdata }, HWMacroExistInScript_c, null);
                                    }
                                    else if (multikArr.Count() > 0 && multikeys[bdata.CID])
                                    {
                                        DrawImg(g, imgMc, multikArr, HWMacroExistInScript_c, null);
                                    }
                                }
                                if (imageLib.ContainsKey(HWMacroExistInDevice_c) && imageLib[HWMacroExistInDevice_c] != null)
                                {
                                    imgMc = GetImage(imageLib[HWMacroExistInDevice_c]);

                                    if (multikArr.Count() == 0)
                                    {
                                        DrawImg(g, imgMc, new List<ButtonLayout>() { bdata }, HWMacroExistInDevice_c, null);
                                    }
                                    else if (multikArr.Count() > 0 && multikeys[bdata.CID])
                                    {
                                        DrawImg(g, imgMc, multikArr, HWMacroExistInDevice_c, null);
                                    }
                                }
                            }
                        }
                        #endregion
                    }
                    else if (sizeMode == PictureBoxSizeMode.Normal)
                    {
                        #region normal
                        // Normal mode draws the printed keycap and legend; a group draws once,
                        // from its flagged member, across the union of its regions.
                        if (multikArr.Count() == 0)
                        {
                            DisplayLegendOnKey(g, new List<ButtonLayout>() { bdata }, legendinfo, Selected);
                        }
                        else if (multikArr.Count() > 0 && multikeys[bdata.CID])
                        {
                            DisplayLegendOnKey(g, multikArr, legendinfo, Selected);
                        }
                        #endregion
                    }
                }
            }
        }

        /// <summary>
        /// Draws hardware indicators from blocked flags. Both flags draw the plain device and
        /// script icons, blockedHW alone draws the device conflict icon, and blocked alone draws
        /// the script conflict icon. Images are read from disk with new Bitmap on each call rather
        /// than taken from DeviceImages.
        /// </summary>
        void ApplyBlockerMultiKeysHWicons(Graphics g, bool blocked, bool blockedHW, SortedDictionary<string, string> imageLib
            , List<ButtonLayout> multikArr, SortedList<int, bool> multikeys, SortedList<int, bool> multikeysHW, ButtonLayout bdata)
        {
            Image imgMc = null;
            if (sizeMode == PictureBoxSizeMode.Zoom)
            {

                if (blockedHW & blocked)
                {
                    if (imageLib.ContainsKey(HWMacroExistInDevice) && imageLib[HWMacroExistInDevice] != null)
                    {
                        imgMc = new Bitmap(imageLib[HWMacroExistInDevice]);

                        if (multikArr.Count() == 0)
                        {
                            DrawImg(g, imgMc, new List<ButtonLayout>() { bdata }, HWMacroExistInDevice, null);
                        }
                        else if (multikArr.Count() > 0 && multikeys[bdata.CID])
                        {
                            DrawImg(g, imgMc, multikArr, HWMacroExistInDevice, null);
                        }
                    }
                    if (imageLib.ContainsKey(HWMacroExistInScript) && imageLib[HWMacroExistInScript] != null)
                    {
                        imgMc = new Bitmap(imageLib[HWMacroExistInScript]);

                        if (multikArr.Count() == 0)
                        {
                            DrawImg(g, imgMc, new List<ButtonLayout>() { bdata }, HWMacroExistInScript, null);
                        }
                        else if (multikArr.Count() > 0 && multikeys[bdata.CID])
                        {
                            DrawImg(g, imgMc, multikArr, HWMacroExistInScript, null);
                        }
                    }
                }
                else if (blockedHW & !blocked)
                {
                    if (imageLib.ContainsKey(HWMacroExistInDevice_c) && imageLib[HWMacroExistInDevice_c] != null)
                    {
                        imgMc = new Bitmap(imageLib[HWMacroExistInDevice_c]);

                        if (multikArr.Count() == 0)
                        {
                            DrawImg(g, imgMc, new List<ButtonLayout>() { bdata }, HWMacroExistInDevice_c, null);
                        }
                        else if (multikArr.Count() > 0 && multikeys[bdata.CID])
                        {
                            DrawImg(g, imgMc, multikArr, HWMacroExistInDevice_c, null);
                        }
                    }
                }
                if (!blockedHW & blocked)
                {
                    if (imageLib.ContainsKey(HWMacroExistInScript_c) && imageLib[HWMacroExistInScript_c] != null)
                    {
                        imgMc = new Bitmap(imageLib[HWMacroExistInScript_c]);

                        if (multikArr.Count() == 0)
                        {
                            DrawImg(g, imgMc, new List<ButtonLayout>() { bdata }, HWMacroExistInScript_c, null);
                        }
                        else if (multikArr.Count() > 0 && multikeys[bdata.CID])
                        {
                            DrawImg(g, imgMc, multikArr, HWMacroExistInScript_c, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True only when both lists have the same count and their keys and values match position
        /// by position; SortedList keeps keys sorted, so positions follow key order.
        /// </summary>
        private bool CompareMultiKeys(SortedList<int, bool> mk1, SortedList<int, bool> mk2)
        {
            bool done = true;

            if (mk1.Count() == mk2.Count())
            {
                for (int i = 0; i < mk1.Keys.Count(); i++)
                {
                    if (mk1.Keys[i] != mk2.Keys[i])
                    {
                        done = false;
                        break;
                    }
                }
                for (int i = 0; i < mk1.Values.Count(); i++)
                {
                    if (mk1.Values[i] != mk2.Values[i])
                    {
                        done = false;
                        break;
                    }
                }
            }
            else
            {
                done = false;
            }

            return done;
        }

        /// <summary>
        /// Two macros are the same when application process name, layer display name and macro
        /// state are equal and the hex strings match ignoring case.
        /// </summary>
        private bool IsMacroSame(Macro macro1, Macro macro2)
        {
            bool done = false;
            if (macro1.App.ProcessName == macro2.App.ProcessName && macro1.Layer.DisplayName == macro2.Layer.DisplayName
                && macro1.MacroState == macro2.MacroState && macro1.Hex.ToUpper() == macro2.Hex.ToUpper())
            {
                done = true;
            }
            return done;
        }

        private string SimpliedText(string raw)
        {
            string output = "";
            if (raw.StartsWith("\"") && raw.EndsWith("\""))
            {
                output = Regex.Match(raw, "\"(?<InQuote>[^\"]*)\"").Groups[1].Value;
            }
            else if (raw.StartsWith("Shortcut["))
            {
                if (raw.Contains("http://"))
                {
                    // Shortcut ["ms-windows-store" "http://www.microsoft.com/store/apps/9WZDNCRFJ364"]
                    int index2 = raw.LastIndexOf("]");
                    output = raw.Substring(16, index2 - 16);
                }

                else
                {
                    // Shortcut["C:\Program Files (x86)\Google\Chrome\Application\chrome.exe"]
                    int sIndex = raw.LastIndexOf("\\") + 1;
                    int eIndex = raw.LastIndexOf("]");

                    //remove symbol "
                    output = raw.Substring(sIndex, eIndex - sIndex);
                    output = output.Replace(".exe\"", "");
                }

            }
            else if (raw.StartsWith("Open URL["))
            {
                if (raw.Contains("http://"))
                {
                    // Open URL["http://www.youtube.com/"]
                    int sIndex = raw.IndexOf("http://") + 7;
                    int eIndex = raw.LastIndexOf("]");
                    output = raw.Substring(sIndex, eIndex - sIndex);
                }
            }
            else if (raw.StartsWith("Text["))
            {
                int index2 = raw.LastIndexOf("]");
                output = raw.Substring(5, index2 - 5);
            }
            else
            {
                output = raw;
            }

            output = output.Replace("<Space>", "");
            return output;
        }

        /// <summary>
        /// Writes a short text summary of a key's macros inside the union box of its regions. The
        /// text starts 10 pixels in from the top-left, with at most maxLines lines of at most maxC
        /// characters each.
        /// </summary>
        private void DisplayMacrOnKey(Graphics g, List<ButtonLayout> bdatas, List<Macro> macroSW, List<Macro> macroHW_scr)
        {
            List<float> mx = new List<float>();
            List<float> my = new List<float>();
            foreach (ButtonLayout bdata in bdatas)
            {
                if (bdata.PathData.PointCount > 0)
                {
                    foreach (PointF p in bdata.PathData.PathPoints)
                    {
                        mx.Add(p.X);
                        my.Add(p.Y);
                    }
                }
            }
            // Returns when no region has path points, because the bounds below cannot be computed
            // from empty lists.
            if (mx.Count <= 0 && my.Count <= 0)
            {
                return;
            }
            
            float xmax = Util.MaxValue(mx);
            float xmin = Util.MinValue(mx);
            float ymax = Util.MaxValue(my);
            float ymin = Util.MinValue(my);
            
            PointF TextLocation = new PointF();
            TextLocation.X = xmin;
            TextLocation.Y = ymin;

            float height = ymax - ymin;
            float width = xmax - xmin;

            PointF BoundaryLocation = new PointF(xmin, ymin);
            SizeF BoundarySize = new SizeF(width, height);

            PointF TopLeftPosition = new PointF(BoundaryLocation.X + 10, BoundaryLocation.Y + 10);
            SizeF TopRightSize = new SizeF(BoundarySize.Width - 8, BoundarySize.Height - 8);

            StringFormat SF = new StringFormat();
            SF.Alignment = StringAlignment.Near;
            SF.LineAlignment = StringAlignment.Near;

            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

            // The character budget is the box width divided by the width of '.', so it counts
            // narrow characters; lines of wider characters are cut at that count and may still run
            // past the edge.
            int maxC = MaxChars('.', BoundarySize.Width);

            float lineHeight = ZoomViewFont.GetHeight(g);
            float maxLines = height / lineHeight;

            // maxLines is a float ratio, so it is zero only when the box has no height; any
            // positive fraction still lets the first line through, since i starts at 0.
            if (maxLines == 0)
            {
                return;
            }

            List<string> synopsis = MacroInSelectedScope(bdatas, macroSW, macroHW_scr);
            if (synopsis != null && synopsis.Count() > 0)
            {                
                StringBuilder sb = new StringBuilder();
                string result = "";
                int i = 0;
                foreach (string syn in synopsis)
                {
                    if (i < maxLines)
                    {
                        string toPrint = SimpliedText(syn);
                        string sAdjusted = "";
                        for (int j = 0; j < maxC; j++)
                        {
                            if (j < toPrint.Length)
                            {
                                sAdjusted = sAdjusted + toPrint[j].ToString();
                            }
                        }                        
                        sb.Append(sAdjusted);
                        sb.Append(Environment.NewLine);
                        i++;
                    }
                }
                result = sb.ToString();
                // Cuts at the last newline to drop the trailing one appended after the final line;
                // at least one line was appended because synopsis is non-empty.
                result = result.Substring(0, result.LastIndexOf(Environment.NewLine));

                g.DrawString(result, ZoomViewFont, brush, TopLeftPosition.X, TopLeftPosition.Y, SF);                
            }
        }

        /// <summary>
        /// These fonts are static and shared by all instances; the constructor copies the Arial
        /// defaults into them, and the tooltip and zoom code read them on each draw.
        /// </summary>
        public static Font tooltipFont;
        public static Font tooltipTitleFont;
        public static Font tooltipFontDef =new System.Drawing.Font("Arial", 8.5F);
        public static Font tooltipTitleFontDef = new System.Drawing.Font("Arial", 8.5F, System.Drawing.FontStyle.Bold);
        public static Font ZoomViewFontDef = new System.Drawing.Font("Arial", 7.0F);

        public static Font ZoomViewFont;

        private static Brush tooltipBrush =Brushes.Black;
        private static Brush tooltipTitleBrush = Brushes.Black;
        public Brush brush = Brushes.Black;
        /// <summary>
        /// Draws the keycap picture at the first path point of the first region, not at the box
        /// minimum. The selection tint comes next, then the rendered legend inset by 11 pixels per
        /// side for one keycap type and 4 for the other. Example: a box from 0 to 100 with the
        /// 11-pixel inset leaves 78 pixels for the legend.
        /// </summary>
        private void DisplayLegendOnKey(Graphics g, List<ButtonLayout> bdatas, Legend legendinfo, bool selected)
        {
            List<float> mx = new List<float>();
            List<float> my = new List<float>();

            foreach (ButtonLayout bdata in bdatas)
            {
                if (bdata.PathData.PointCount > 0)
                {
                    foreach (PointF p in bdata.PathData.PathPoints)
                    {
                        mx.Add(p.X);
                        my.Add(p.Y);
                    }
                }
            }
            if (mx.Count <= 0 && my.Count <= 0)
            {
                return;
            }

            float xmax = Util.MaxValue(mx);
            float xmin = Util.MinValue(mx);
            float ymax = Util.MaxValue(my);
            float ymin = Util.MinValue(my);

            if (legendinfo.LabelExists)
            {
                string keytype = legendinfo.KeyName;
                // Each key-type name selects a fixed keycapimages index from 0 to 7, matching the
                // order AddImage searched for the eight keycap files.
                if (keytype == "Standard Single")
                {
                    g.DrawImage(keycapimages[0], mx[0], my[0]);
                }
                else if (keytype == "Standard Wide")
                {
                    g.DrawImage(keycapimages[1], mx[0], my[0]);
                }
                else if (keytype == "Standard Tall")
                {
                    g.DrawImage(keycapimages[2], mx[0], my[0]);
                }
                else if (keytype == "Standard Quad")
                {
                    g.DrawImage(keycapimages[3], mx[0], my[0]);
                }
                else if (keytype == "NevWear Single")
                {
                    g.DrawImage(keycapimages[4], mx[0], my[0]);
                }
                else if (keytype == "NevWear Wide")
                {
                    g.DrawImage(keycapimages[5], mx[0], my[0]);
                }
                else if (keytype == "NevWear Tall")
                {
                    g.DrawImage(keycapimages[6], mx[0], my[0]);
                }
                else if (keytype == "NevWear Quad")
                {
                    g.DrawImage(keycapimages[7], mx[0], my[0]);
                }
            }

            if (selected)
            {
                DrawImg(g, null, bdatas, null, "selected");
            }

            if (legendinfo.LabelExists)
            {
                if (legendinfo.KeyCapType == (int)KeyCapType.Nev)
                {
                    ymin += 11;
                    xmin += 11;
                    ymax -= 11;
                    xmax -= 11;
                }
                else if (legendinfo.KeyCapType == (int)KeyCapType.Standard)
                {
                    ymin += 4;
                    xmin += 4;
                    ymax -= 4;
                    xmax -= 4;
                }

                Preview(g, xmin, xmax, ymin, ymax, legendinfo);
            }
        }

        /// <summary>
        /// Renders the legend at print resolution, then draws it stretched into the given box; the
        /// using declaration disposes the bitmap when the method returns.
        /// </summary>
        private void Preview(Graphics e, float MinX, float MaxX, float MinY, float MaxY, Legend legendinfo)
        {
            //Sets the page unit to pixel.
            e.PageUnit = GraphicsUnit.Pixel;

            //First creates the size of the actual Legend to print out
            using Bitmap Legend_Image = PrintKey(legendinfo);

            //changes the size of the Legend image based on the graphic dimensions
            float w = MaxX - MinX;
            float h = MaxY - MinY;

            e.DrawImage(Legend_Image, MinX, MinY, w, h);
        }

        /// <summary>
        /// Builds a legend bitmap at 600 pixels per inch from the key size in millimetres: 18 mm is
        /// 18 × 0.03937 × 600 ≈ 425 pixels. On it go the background, an optional image fitted
        /// inside the coverage area, a border, and up to three text lines placed by alignment. The
        /// caller owns the returned bitmap.
        /// </summary>
        public Bitmap PrintKey(Legend legendinfo)
        {
            //MZCP3 have pixels set to be displayed at 600 dpi 
            double mz3pxlsPerInch = 600;

            //Retrieves the width, height, and padding settings of the key
            double keyWidth = legendinfo.KeyWidth;
            double keyHeight = legendinfo.KeyHeight;
            // Padding and the two scaling factors are fixed at 0 and 1, so they leave every
            // position and size below unchanged.
            float pdX = 0;
            float pdY = 0;

            //Sets the width and height of the label key bitmap by converting the dimensions of the
            //key (which are measured in millimetres) to inches and multiplying by 600, which is the number of pixels per inch on the MZCP3
            float KeyWidth1 = ((float)((keyWidth * 0.0393700787) * mz3pxlsPerInch));
            float KeyHeight1 = ((float)((keyHeight * 0.0393700787) * mz3pxlsPerInch));

            //Creates the output bitmap by incorporation any padding which has been added
            Bitmap Key = new Bitmap((int)Math.Round(KeyWidth1 + pdX), (int)Math.Round(KeyHeight1 + pdY));
            Key.SetResolution((float)mz3pxlsPerInch, (float)mz3pxlsPerInch);

            using Graphics g = Graphics.FromImage(Key);
            g.PageUnit = GraphicsUnit.Pixel;
            g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

            float scalingKey = 1;
            float scalingBorder = 1;

            //Creates a pen for drawing the border of the key 
            using Pen borderPen = new Pen(legendinfo.BorderColor);

            borderPen.Width = legendinfo.PenWidth * scalingKey;

            using Pen pen1 = new Pen(Color.LightGray);
            pen1.Width = 0;

            //The rest of the paint event covers the outliner of the key and the character within
            using SolidBrush background = new SolidBrush(legendinfo.BkgColor);

            // Coverage is a percentage of key size, less the border on both sides. Example: 425
            // pixels at 80 percent with a 2-pixel border gives 340 - 4 = 336, centred with (425 -
            // 336) / 2 = 44.5 pixels of padding.
            float rate = (float)(legendinfo.Coverage / 100.0);

            //Draws the inside of the label keys
            float GraphicWidth = KeyWidth1 * rate * scalingKey - 2 * borderPen.Width;
            float GraphicHeigh = KeyHeight1 * rate * scalingBorder - 2 * borderPen.Width;

            float GraphicPdX = (KeyWidth1 * scalingKey - GraphicWidth) / 2;
            float GraphicPdY = (KeyHeight1 * scalingBorder - GraphicHeigh) / 2;

            double Height = KeyHeight1;
            double Width = KeyWidth1;

            // For a square image area, the longer side is cut to the shorter and re-centred; Width
            // and Height become that square, so the aspect test below compares against it instead
            // of the key's full size.
            if (legendinfo.Square && legendinfo.ApplyImage && legendinfo.RawImage != null)
            {
                if (GraphicWidth > GraphicHeigh)
                {
                    GraphicWidth = GraphicHeigh;
                    GraphicPdX = (KeyWidth1 * scalingKey - GraphicWidth) / 2;

                }
                else if (GraphicWidth < GraphicHeigh)
                {
                    GraphicHeigh = GraphicWidth;
                    GraphicPdY = (KeyHeight1 * scalingBorder - GraphicHeigh) / 2;
                }

                Width = GraphicHeigh;
                Height = Width;
            }

            //Scale image
            if (legendinfo.Stretch != true && legendinfo.ApplyImage && legendinfo.RawImage != null)
            {
                Image temp_img = legendinfo.RawImage;
                int ImageWidth = temp_img.Size.Width;
                int ImageHeight = temp_img.Size.Height;

                double originalRatio = (double)ImageHeight / ImageWidth;
                double subImageRatio = Height / Width;

                if (subImageRatio > originalRatio)
                {
                    GraphicHeigh = (float)(GraphicWidth * originalRatio);
                    GraphicPdY = (KeyHeight1 * scalingBorder - GraphicHeigh) / 2;

                }
                else if (subImageRatio < originalRatio)
                {
                    GraphicWidth = (float)(GraphicHeigh / originalRatio);
                    GraphicPdX = (KeyWidth1 * scalingKey - GraphicWidth) / 2;
                }
            }

            //Creates a brush for drawing the border of the key 
            using SolidBrush borderBrush = new SolidBrush(legendinfo.BorderColor);
            //Legend printing area of label
            float Printable_Height = (float)((keyHeight) * 0.0393700787 * mz3pxlsPerInch);
            float Printable_Width = (float)((keyWidth) * 0.0393700787 * mz3pxlsPerInch);

            //Fills in the key background color.

            g.FillRectangle(background, pdX, pdY, Printable_Width, Printable_Height);

            //If legendinfo is raw image, draw it out of the bitmap
            if (legendinfo.RawImage != null && legendinfo.ApplyImage)
            {
                g.DrawImage(legendinfo.RawImage, GraphicPdX, GraphicPdY, GraphicWidth, GraphicHeigh);
            }

            //Draws the border around the key
            if (borderPen.Width > 0)
            {
                // The border is inset by half the pen width so the whole stroke stays inside the
                // bitmap.
                g.DrawRectangle(borderPen, pdX + borderPen.Width / 2, pdY + borderPen.Width / 2, KeyWidth1 - borderPen.Width, KeyHeight1 - borderPen.Width);
            }

            float actualW = Printable_Width, actualH = Printable_Height;

            float ActualStartX = 0, ActualStartY = 0;
            float startX = pdX;
            float startY = pdY;
            float curStart_x = ActualStartX;

            float curStart_y = ActualStartY;

            float FirstLine_Height = 0;
            float Second_Height = 0;
            float Third_height = 0;

            //Fonts in pixels of the key bitmap, so that their size in points holds at its resolution
            Font[] fonts = legendinfo.Fonts.Select(f => new Font(f.FontFamily, f.SizeInPoints * g.DpiY / 72f, f.Style, GraphicsUnit.Pixel)).ToArray();
            Font adjustedFont = fonts[0];
            g.MeasureString(legendinfo.Lines[0], adjustedFont);
            FirstLine_Height = adjustedFont.GetHeight(g);
            adjustedFont = fonts[1];
            g.MeasureString(legendinfo.Lines[1], adjustedFont);
            Second_Height = adjustedFont.GetHeight(g);

            adjustedFont = fonts[2];
            g.MeasureString(legendinfo.Lines[2], adjustedFont);
            Third_height = adjustedFont.GetHeight(g);

            // Vertical slots: three lines are centred on the quarter marks of the height, and two
            // lines on the third marks. Example: height 425 puts the first of three lines' centre
            // at 106.25, minus half its font height for the top.
            float lineSpacing = Printable_Height / 4;
            float threeLinesY1 = lineSpacing - FirstLine_Height / 2;
            float threeLinesY2 = 2 * lineSpacing - Second_Height / 2;
            float threeLinesY3 = 3 * lineSpacing - Third_height / 2;

            lineSpacing = Printable_Height / 3;
            float twoLinesY1 = lineSpacing - FirstLine_Height / 2;
            float twoLinesY2 = lineSpacing * 2 - Second_Height / 2;

            //Prints out the text lines of the legend

            if (legendinfo.NumLines >= 1)
            {

                // Empty lines are skipped. A line wider than the printable width loses one
                // trailing character at a time until it fits.
                int y_line = legendinfo.NumLines;
                for (int i = 0; i < y_line; i++)
                {


                    string lineToPrint = legendinfo.Lines[i];
                    if (lineToPrint != "")
                    {
                        System.Drawing.Font font = fonts[i];

                        System.Drawing.ContentAlignment alignment = legendinfo.Alignments[i];

                        SizeF lineSize = g.MeasureString(lineToPrint, font);
                        if (lineSize.Width > Printable_Width)
                        {
                            while (g.MeasureString(lineToPrint, font).Width > Printable_Width)
                            {
                                lineToPrint = lineToPrint.Substring(0, lineToPrint.Length - 1);
                                lineSize = g.MeasureString(lineToPrint, font);
                            }
                        }

                        // The column part of the alignment sets x: left edge, centred, or flush
                        // right. The row part picks the first, second or third vertical slot for
                        // the current line count. Top rows centre a lone line vertically; a row
                        // that does not exist for that count leaves curStart_y unchanged from the
                        // previous line.
                        switch (alignment)
                        {
                            case System.Drawing.ContentAlignment.TopLeft:
                                curStart_x = ActualStartX;
                                if (y_line == 1)
                                {
                                    curStart_y = ActualStartY + (Printable_Height / 2 - FirstLine_Height / 2);
                                }
                                else if (y_line == 2)
                                {
                                    curStart_y = ActualStartY + twoLinesY1;
                                }
                                else if (y_line == 3)
                                {
                                    curStart_y = ActualStartY + threeLinesY1;
                                }
                                break;
                            case System.Drawing.ContentAlignment.TopCenter:
                                curStart_x = ActualStartX + (Printable_Width - lineSize.Width) / 2;
                                if (y_line == 1)
                                {
                                    curStart_y = ActualStartY + (Printable_Height / 2 - FirstLine_Height / 2);
                                }
                                else if (y_line == 2)
                                {
                                    curStart_y = ActualStartY + twoLinesY1;
                                }
                                else if (y_line == 3)
                                {
                                    curStart_y = ActualStartY + threeLinesY1;
                                }
                                break;
                            case System.Drawing.ContentAlignment.TopRight:
                                curStart_x = ActualStartX + (Printable_Width - lineSize.Width);
                                if (y_line == 1)
                                {
                                    curStart_y = ActualStartY + (Printable_Height / 2 - FirstLine_Height / 2);
                                }
                                else if (y_line == 2)
                                {
                                    curStart_y = ActualStartY + twoLinesY1;
                                }
                                else if (y_line == 3)
                                {
                                    curStart_y = ActualStartY + threeLinesY1;
                                }
                                break;
                            case System.Drawing.ContentAlignment.MiddleLeft:
                                curStart_x = ActualStartX;
                                if (y_line == 2)
                                {
                                    curStart_y = ActualStartY + twoLinesY2;
                                }
                                else if (y_line == 3)
                                {
                                    curStart_y = ActualStartY + threeLinesY2;
                                }
                                break;
                            case System.Drawing.ContentAlignment.MiddleCenter:
                                curStart_x = (Printable_Width - lineSize.Width) / 2 + ActualStartX;
                                if (y_line == 2)
                                {
                                    curStart_y = ActualStartY + twoLinesY2;
                                }
                                else if (y_line == 3)
                                {
                                    curStart_y = ActualStartY + threeLinesY2;
                                }
                                break;
                            case System.Drawing.ContentAlignment.MiddleRight:
                                curStart_x = ActualStartX + (Printable_Width - lineSize.Width);
                                if (y_line == 2)
                                {
                                    curStart_y = ActualStartY + twoLinesY2;
                                }
                                else if (y_line == 3)
                                {
                                    curStart_y = ActualStartY + threeLinesY2;
                                }
                                break;
                            case System.Drawing.ContentAlignment.BottomLeft:
                                curStart_x = ActualStartX;
                                if (y_line == 3)
                                {
                                    curStart_y = ActualStartY + threeLinesY3;
                                }
                                break;
                            case System.Drawing.ContentAlignment.BottomCenter:
                                curStart_x = (Printable_Width - lineSize.Width) / 2 + ActualStartX;
                                if (y_line == 3)
                                {
                                    curStart_y = ActualStartY + threeLinesY3;
                                }
                                break;
                            case System.Drawing.ContentAlignment.BottomRight:
                                curStart_x = ActualStartX + (Printable_Width - lineSize.Width);
                                if (y_line == 3)
                                {
                                    curStart_y = ActualStartY + threeLinesY3;
                                }
                                break;
                            // Any other alignment centres the line both horizontally and
                            // vertically in the key.
                            default:
                                curStart_x = (Printable_Width - lineSize.Width) / 2 + ActualStartX;
                                curStart_y = actualH / 2 + startY - lineSize.Height / 2;
                                break;
                        }

                        using (SolidBrush textBrush = new SolidBrush(legendinfo.TextColors[i]))
                            g.DrawString(lineToPrint, font, textBrush, curStart_x, curStart_y);


                    }
                }
            }
            // Disposes the pixel-sized fonts created above; the key bitmap is returned undisposed.
            foreach (Font f in fonts)
                f.Dispose();
            return Key;
        }

        /// <summary>
        /// Draws one keycap image stretched across the union of a group's regions. The shape
        /// follows the group size: four keys are "quad"; two keys are "tall" when their CIDs differ
        /// by 1 (5 and 6), otherwise "wide" (5 and 13). The first imageLib key containing that word
        /// is used, and with any other count the empty word matches the first key.
        /// </summary>
        private void DrawMultiKey(Graphics g, List<ButtonLayout> bdArr, SortedDictionary<string, string> ImageLib, int rotate, int keycaptype)
        {
            string disp = "";
            List<float> mx = new List<float>();
            List<float> my = new List<float>();
            foreach (ButtonLayout bdata in bdArr)
            {
                foreach (PointF p in bdata.PathData.PathPoints)
                {
                    mx.Add(p.X);
                    my.Add(p.Y);
                }
            }

            float xmax = Util.MaxValue(mx);
            float xmin = Util.MinValue(mx);
            float ymax = Util.MaxValue(my);
            float ymin = Util.MinValue(my);

            float w = xmax - xmin;
            float h = ymax - ymin;

            PointF TextLocation = new PointF();
            TextLocation.X = xmin;
            TextLocation.Y = ymin;


            if (bdArr.Count == 4)
            {
                disp = "quad";
            }
            else if (bdArr.Count == 2)
            {
                if (Math.Abs(bdArr[0].CID - bdArr[1].CID) == 1)
                {
                    disp = "tall";
                }
                else
                {
                    disp = "wide";
                }
            }

            foreach (KeyValuePair<string, string> kv in ImageLib)
            {
                if (kv.Key.Contains(disp))
                {
                    string imgpath = kv.Value;
                    // For one keycap type, the matched file is swapped for the same-shape file in
                    // the same directory, so that keycap's images must be loaded from the same
                    // folder.
                    if (keycaptype == (int)KeyCapType.Nev)
                    {
                        imgpath = Path.GetDirectoryName(imgpath);
                        if (disp == "tall")
                        {
                            imgpath = imgpath + "\\tallnevwear.png";
                        }
                        else if (disp == "wide")
                        {
                            imgpath = imgpath + "\\widenevwear.png";
                        }
                        else if (disp == "quad")
                        {
                            imgpath = imgpath + "\\quadnevwear.png";
                        }
                    }
                    Image IR = GetImage(imgpath);
                    Image rotated = RotateImage(IR, rotate);
                    g.DrawImage(rotated, xmin, ymin, w, h);
                    // RotateImage returns the cached image itself when rotate is 0, so only a
                    // rotated clone is disposed here; the shared cached image stays alive.
                    if (rotated != IR) rotated.Dispose();
                    break;
                }
            }
        }

        /// <summary>
        /// Rotation is done in 90-degree steps using integer division: 180 gives two turns, while
        /// any value under 90 other than 0 returns an unrotated clone.
        /// </summary>
        private System.Drawing.Image RotateImage(System.Drawing.Image pimage, int rotate)
        {
            if (rotate == 0)
            {
                return pimage;
            }

            System.Drawing.Bitmap presult = (System.Drawing.Bitmap)pimage.Clone();
            int rcount = rotate / 90;
            for (int i = 0; i < rcount; i++)
            {
                presult.RotateFlip(RotateFlipType.Rotate90FlipNone);
            }

            return presult;
        }

        /// <summary>
        /// Decides whether the selected keys form a valid large key. One key's size comes from the
        /// first three path points of the last matched region. Two keys pass when their union is 2
        /// to under 3 units long in one direction and exactly one unit in the other, and four keys
        /// pass when both sides are in that range. Example: two stacked 50×50 keys give 100×50,
        /// which is valid.
        /// </summary>
        public bool ValidateLargeKey(List<XKButton> SelectedCids)
        {
            bool ok2edit = false;
            bool ok4edit = false;
            List<float> px = new List<float>();
            List<float> py = new List<float>();
            float oneH = 0, oneW = 0;

            foreach (XKButton bxk in SelectedCids)
            {
                foreach (ButtonLayout bdata in DeviceLayout)
                {
                    if (bdata.CID == bxk.CID)
                    {
                        oneW = bdata.PathData.PathPoints[1].X - bdata.PathData.PathPoints[0].X;
                        oneH = bdata.PathData.PathPoints[2].Y - bdata.PathData.PathPoints[0].Y;

                        foreach (PointF p in bdata.PathData.PathPoints)
                        {
                            px.Add(p.X);
                            py.Add(p.Y);
                        }
                        break;
                    }
                }
            }

            float xmax = Util.MaxValue(px);
            float xmin = Util.MinValue(px);
            float ymax = Util.MaxValue(py);
            float ymin = Util.MinValue(py);

            float height = ymax - ymin;
            float width = xmax - xmin;

            if (((height >= 2 * oneH && height < 3 * oneH) && (width == oneW)) || ((width >= 2 * oneW && width < 3 * oneW) && (height == oneH)))
            {
                if (SelectedCids.Count() == 2)
                {
                    ok2edit = true;
                }
            }
            if ((height >= 2 * oneH && height < 3 * oneH) && (width >= 2 * oneW && width < 3 * oneW) && SelectedCids.Count() == 4)
            {
                ok4edit = true;
            }

            return ok2edit || ok4edit;
        }

        /// <summary>
        /// Uses the software macro list when it has entries, otherwise the script hardware list. A
        /// whole-key macro adds its name and ends the scan; other macros add every element's text
        /// in order.
        /// </summary>
        private List<string> MacroInSelectedScope(List<ButtonLayout> bdatas, List<Macro> macroSW, List<Macro> macroHW_scr)
        {
            List<string> MacroSynopsis = new List<string>();

            List<Macro> macros = new List<Macro>();

            if (macroSW.Count() > 0)
            {
                macros = macroSW;
            }
            else if (macroHW_scr.Count() > 0)
            {
                macros = macroHW_scr;
            }

            foreach (Macro macro in macros)
            {
                if (macro.WholeKeyMacro)
                {
                    MacroSynopsis.Add(macro.WholeKeyMacroName);
                    break;
                }
                else
                {
                    foreach (MacroElement me in macro.MacroElements)
                    {
                        MacroSynopsis.Add(me.Text);
                    }
                }
            }
            return MacroSynopsis;
        }

        /// <summary>
        /// Creates and disposes a temporary Graphics to measure one character in ZoomViewFont, then
        /// returns the truncated count that fits: a width of 100 with a 4-pixel dot gives 25.
        /// </summary>
        private int MaxChars(char c, float maxwidth)
        {
            Graphics g = this.CreateGraphics();
            float pdp = g.MeasureString(c.ToString(), ZoomViewFont).Width;
            g.Dispose();
            return (int)(maxwidth / pdp);
        }

        /// <summary>
        /// Resetting activeIndex makes the next move inside count as entering a new region, so
        /// RegionMouseMove fires again.
        /// </summary>
        private void pictureBox_MouseLeave(object sender, EventArgs e)
        {
            activeIndex = -1;
            this.Cursor = Cursors.Default;
        }

        private int activeIndex = -1;
        /// <summary>
        /// Tests regions in list order and returns the first whose path contains the point, or -1.
        /// The point must be in picture box client pixels, the same space as the paths.
        /// </summary>
        private int getActiveIndexAtPoint(Point point)
        {
            for (int i = 0; i < DeviceLayout.Count; i++)
            {
                if (DeviceLayout[i].PathData.IsVisible(point, _graphics))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Hidden from the designer's property grid; both accessors pass straight to the base
        /// control.
        /// </summary>
        [Browsable(false)]
        public override Image BackgroundImage
        {
            get
            {
                return base.BackgroundImage;
            }

            set
            {
                base.BackgroundImage = value;
            }
        }

        /// <summary>
        /// Substring match against each offered format name, so any name that contains lookupFormat
        /// counts.
        /// </summary>
        private bool ContainsDataFormat(string[] formats, string lookupFormat)
        {
            for (int i = 0; i < formats.Length; i++)
            {
                if (formats[i].Contains(lookupFormat)) { return true; }
            }
            return false;
        }

        /// <summary>
        /// Refuses the drag effect when the pointer is over the key the drag started from. Because
        /// the picture box fills the control at (0,0), control client coordinates can be hit-tested
        /// directly.
        /// </summary>
        private void pictureBox_DragEnter(object sender, DragEventArgs e)
        {

            bool containsSupportedFormat = ContainsDataFormat(e.Data.GetFormats(), MacroDataFormat);                        
            bool containsExToolDragFormat = e.Data.GetDataPresent(DataFormats.StringFormat);
            
            int cDragTo = getActiveIndexAtPoint(this.PointToClient(Cursor.Position)); //DragTo

            if (DragFrom == cDragTo)
            {
                e.Effect = DragDropEffects.None;
            }            
        }

        /// <summary>
        /// Allows a drop only over a region other than the source, and only when that key was not
        /// recorded as blocked or restricted in the last paint. Offline mode refuses every key as
        /// blocked and File mode as restricted.
        /// </summary>
        private void pictureBox_DragOver(object sender, System.Windows.Forms.DragEventArgs e)
        {
            bool containsSupportedFormat = ContainsDataFormat(e.Data.GetFormats(), MacroDataFormat);            
            bool containsExToolDragFormat = e.Data.GetDataPresent(DataFormats.StringFormat);

            int cDragTo = getActiveIndexAtPoint(this.PointToClient(Cursor.Position)); //DragTo
            if (cDragTo > -1 && cDragTo != DragFrom)
            {                
                int cDragToCID = DeviceLayout[cDragTo].CID;

                bool blocked = false;
                bool restricted = false;
                foreach (KeyValuePair<int, bool> kv in blockedKeys)
                {
                    if (kv.Key == cDragToCID)
                    {
                        blocked = true;
                    }
                }
                foreach (KeyValuePair<int, bool> kv in restrictedKeys)
                {
                    if (kv.Key == cDragToCID)
                    {
                        restricted = true;
                    }
                }

                if (guimode == GUIMode.Offline)
                {
                    blocked = true;
                }

                if (guimode == GUIMode.File)
                {
                    restricted = true;
                }

                if (blocked || restricted)
                {
                    e.Effect = DragDropEffects.None;
                }
                else
                {
                    e.Effect = DragDropEffects.All;
                }
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Looks up the key under the cursor and raises RegionDragDrop with a single dropped file
        /// path or a browser link. It relies on DragOver having refused positions off every region,
        /// since an index of -1 here would make the DeviceLayout lookup throw.
        /// </summary>
        private void pictureBox_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
        {
            Point point = this.PointToClient(Cursor.Position);
            int index = getActiveIndexAtPoint(point);

            int DragToCID = DeviceLayout[index].CID;

            bool containsSupportedFormat = e.Data.GetDataPresent(DataFormats.StringFormat);
            bool containsMacroFormat = ContainsDataFormat(e.Data.GetFormats(), MacroDataFormat);
            string[] formats = e.Data.GetFormats();
            string dragImgFiles = "";

            #region picture item coming from file
            // Only a drop of exactly one file sets a path; dropping several files leaves
            // dragImgFiles empty, and the event is still raised.
            if (e.Data.GetDataPresent("FileNameW", autoConvert: false))
            {
                var files = (System.Array)e.Data.GetData("FileNameW", autoConvert: false);
                if (files.Length == 1)
                {
                    dragImgFiles = (string)files.GetValue(0);
                }

            }
            #endregion

            #region picture item coming from browser

            else if (e.Data.GetDataPresent("UniformResourceLocator", autoConvert: true))
            {
                // The browser link arrives as a MemoryStream and is decoded as ASCII; empty
                // content leaves the path empty.
                byte[] bytes = (e.Data.GetData("UniformResourceLocator") as MemoryStream).ToArray();
                string link = System.Text.Encoding.ASCII.GetString(bytes);
                if (link.Length > 0)
                {
                    dragImgFiles = link;
                }
            }
            #endregion

            RegionDragDrop?.Invoke(DragToCID, -1, false, dragImgFiles);
        }
        /// <summary>
        /// Runs once per start: if the button is still held it replays MouseDown with the last
        /// saved arguments, then disables itself.
        /// </summary>
        private void timerMouseDown_Tick(object sender, EventArgs e)
        {
            if (mouseDown)
            {
                pictureBox_MouseDown(null, lastMouseDownEventArgs);
            }
            timerMouseDown.Enabled = false;
        }

        private void pictureBox_MouseDown(object sender, MouseEventArgs e)
        {
        }
        private void pictureBox_MouseUp(object sender, MouseEventArgs e)
        {
            mouseDown = false;
        }

        /// <summary>
        /// Uses the index cached by MouseMove and hit-tests only when that is -1. Left and right
        /// clicks report 0 and 2, and a miss reports CID -1; other buttons raise nothing. The
        /// control repaints after each raised click so state changes made by the handler show.
        /// </summary>
        private void pictureBox_MouseClick(object sender, MouseEventArgs e)
        {
            Point point = this.PointToClient(Cursor.Position);
            if (activeIndex == -1)
            { activeIndex = getActiveIndexAtPoint(point); }

            if (RegionClick != null)
            {
                if (activeIndex > -1)
                {
                    if (e.Button == MouseButtons.Left)
                    {
                        RegionClick.Invoke(DeviceLayout[activeIndex].CID, 0);
                        PaintUpdate();
                    }
                    else if (e.Button == MouseButtons.Right)
                    {
                        RegionClick.Invoke(DeviceLayout[activeIndex].CID, 2);
                        PaintUpdate();
                    }
                }
                else
                {
                    if (e.Button == MouseButtons.Left)
                    {
                        RegionClick.Invoke(-1, 0);
                        PaintUpdate();
                    }
                    else if (e.Button == MouseButtons.Right)
                    {
                        RegionClick.Invoke(-1, 2);
                        PaintUpdate();
                    }
                }
            }
        }

        /// <summary>
        /// Only a left double click on a region raises the event, followed by a repaint; misses and
        /// other buttons are ignored.
        /// </summary>
        private void pictureBox_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            Point point = this.PointToClient(Cursor.Position);
            if (activeIndex == -1)
            { activeIndex = getActiveIndexAtPoint(point); }

            if (activeIndex > -1 && RegionDoubleClick != null)
            {
                if (e.Button == MouseButtons.Left)
                {
                    RegionDoubleClick.Invoke(DeviceLayout[activeIndex].CID);
                    PaintUpdate();
                }
            }
        }
    }
}
