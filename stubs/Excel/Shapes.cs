// Stand-in for Excel's object model: a sheet's shapes in z-order; a pasted picture is one object serving
// as both its Shape and its Picture.
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Microsoft.Office.Interop.Excel
{
    using Office = Microsoft.Office.Core;

    public interface Shapes : IEnumerable
    {
        Shape Item(object Index);
        int Count { get; }
    }

    public interface Shape
    {
        int ID { get; }
        string Name { get; set; }
        string AlternativeText { get; set; }
        float Left { get; set; }
        float Top { get; set; }
        float Width { get; set; }
        float Height { get; set; }
        int ZOrderPosition { get; }
        void ZOrder(Office.MsoZOrderCmd ZOrderCmd);
        void Delete();
        void Select([Optional] object Replace);
        Office.MsoTriState LockAspectRatio { get; set; }
        Office.MsoAutoShapeType AutoShapeType { get; set; }
        Office.MsoBlackWhiteMode BlackWhiteMode { get; set; }
        string OnAction { get; set; }
    }

    public interface Picture
    {
        string Name { get; set; }
        void Delete();
    }

    class ShapesClass : Shapes
    {
        private readonly WorksheetClass sheet;
        internal readonly List<ShapeClass> list = new List<ShapeClass>(); // back to front

        internal ShapesClass(WorksheetClass sheet) { this.sheet = sheet; }

        public Shape Item(object Index) { return Office.Lookup.Find(list, Index, s => s.Name); }
        public int Count { get { return list.Count; } }
        // A copy, so that shapes may be added and deleted while the caller goes through them.
        public IEnumerator GetEnumerator() { return list.ToArray().GetEnumerator(); }

        /// <summary>Adds the clipboard's picture at the active cell, on top, and selects it.</summary>
        internal void Paste()
        {
            // Under Mono the clipboard may give no image, or fail on one already disposed: a blank picture then
            Image image = null;
            try { image = Clipboard.GetImage(); } catch (System.ArgumentException) { }
            ShapeClass s = new ShapeClass(sheet, ++sheet.App.lastShapeId, image);
            list.Add(s);
            sheet.selection = s;
        }
    }

    /// <summary>A picture on a sheet: its Shape and its Picture.</summary>
    public class ShapeClass : Shape, Picture
    {
        private readonly WorksheetClass sheet;
        private float width, height;

        internal ShapeClass(WorksheetClass sheet, int id, Image image)
        {
            this.sheet = sheet;
            ID = id;
            Name = "Picture " + id;
            Image = image;
            // Without an image (Mono's clipboard gives none back) the picture is blank, at a default size.
            width = image == null ? 192 : image.Width * 0.75f;
            height = image == null ? 144 : image.Height * 0.75f;
            Left = (sheet.lastRange.C1 - 1) * 48;
            Top = (sheet.lastRange.R1 - 1) * 15;
            LockAspectRatio = Office.MsoTriState.msoTrue;
            AutoShapeType = Office.MsoAutoShapeType.msoShapeRectangle;
            BlackWhiteMode = Office.MsoBlackWhiteMode.msoBlackWhiteAutomatic;
        }

        /// <summary>Stand-in only: the pasted image, or null for a blank picture.</summary>
        public Image Image { get; private set; }

        public int ID { get; private set; }
        public string Name { get; set; }
        public string AlternativeText { get; set; }
        public float Left { get; set; }
        public float Top { get; set; }
        public Office.MsoTriState LockAspectRatio { get; set; }
        public Office.MsoAutoShapeType AutoShapeType { get; set; }
        public Office.MsoBlackWhiteMode BlackWhiteMode { get; set; }
        public string OnAction { get; set; }

        // With the aspect ratio locked, as a pasted picture starts, a new width or height scales the other too.
        public float Width
        {
            get { return width; }
            set { if (LockAspectRatio == Office.MsoTriState.msoTrue && width > 0) height *= value / width; width = value; }
        }

        public float Height
        {
            get { return height; }
            set { if (LockAspectRatio == Office.MsoTriState.msoTrue && height > 0) width *= value / height; height = value; }
        }

        public int ZOrderPosition { get { return sheet.shapes.list.IndexOf(this) + 1; } }

        public void ZOrder(Office.MsoZOrderCmd ZOrderCmd)
        {
            List<ShapeClass> list = sheet.shapes.list;
            int i = list.IndexOf(this);
            list.RemoveAt(i);
            switch (ZOrderCmd)
            {
                case Office.MsoZOrderCmd.msoBringToFront: i = list.Count; break;
                case Office.MsoZOrderCmd.msoSendToBack: i = 0; break;
                case Office.MsoZOrderCmd.msoBringForward: i = System.Math.Min(i + 1, list.Count); break;
                case Office.MsoZOrderCmd.msoSendBackward: i = System.Math.Max(i - 1, 0); break;
            }
            list.Insert(i, this);
        }

        public void Delete()
        {
            sheet.shapes.list.Remove(this);
            if (sheet.selection == this) sheet.selection = sheet.lastRange;
        }

        public void Select([Optional] object Replace)
        {
            if (sheet.App.active != sheet) throw XlErr.Fail();
            sheet.selection = this;
        }
    }
}
