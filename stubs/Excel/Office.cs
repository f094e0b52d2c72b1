// Stand-in for Excel's object model: the Office part (Microsoft.Office.Core) that the add-in uses,
// command bars with their buttons and popups, and the COM add-in list, kept in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Core
{
    public enum MsoTriState { msoTrue = -1, msoFalse = 0 }
    public enum MsoZOrderCmd { msoBringToFront = 0, msoSendToBack = 1, msoBringForward = 2, msoSendBackward = 3 }
    public enum MsoAutoShapeType { msoShapeRectangle = 1 }
    public enum MsoBlackWhiteMode { msoBlackWhiteAutomatic = 1 }
    public enum MsoControlType { msoControlButton = 1, msoControlPopup = 10 }
    public enum MsoBarPosition { msoBarLeft = 0, msoBarTop = 1, msoBarRight = 2, msoBarBottom = 3, msoBarFloating = 4, msoBarPopup = 5, msoBarMenuBar = 6 }
    public enum MsoButtonStyle { msoButtonAutomatic = 0, msoButtonIcon = 1, msoButtonCaption = 2, msoButtonIconAndCaption = 3 }

    public delegate void _CommandBarButtonEvents_ClickEventHandler(CommandBarButton Ctrl, ref bool CancelDefault);

    public interface CommandBars : IEnumerable
    {
        CommandBar this[object Index] { get; }
        int Count { get; }
        CommandBar Add([Optional] object Name, [Optional] object Position, [Optional] object MenuBar, [Optional] object Temporary);
        /// <summary>Stand-in only: raised by CommandBar.ShowPopup, so a host can show the popup's items.</summary>
        event Action<CommandBar> PopupShown;
    }

    public interface CommandBar
    {
        string Name { get; set; }
        bool Visible { get; set; }
        MsoBarPosition Position { get; set; }
        CommandBarControls Controls { get; }
        void ShowPopup([Optional] object x, [Optional] object y);
    }

    public interface CommandBarControls : IEnumerable
    {
        int Count { get; }
        CommandBarControl this[object Index] { get; }
        CommandBarControl Add([Optional] object Type, [Optional] object Id, [Optional] object Parameter, [Optional] object Before, [Optional] object Temporary);
    }

    public interface CommandBarControl
    {
        string Caption { get; set; }
        string Tag { get; set; }
        string Parameter { get; set; }
        bool Visible { get; set; }
        bool Enabled { get; set; }
        bool BeginGroup { get; set; }
        void Delete([Optional] object Temporary);
    }

    public interface _CommandBarButton : CommandBarControl
    {
        MsoButtonStyle Style { get; set; }
    }

    public interface CommandBarButton : _CommandBarButton
    {
        event _CommandBarButtonEvents_ClickEventHandler Click;
        void Execute();
    }

    public interface CommandBarPopup : CommandBarControl
    {
        CommandBarControls Controls { get; }
        CommandBar CommandBar { get; }
    }

    public interface COMAddIns : IEnumerable
    {
        COMAddIn Item(object Index);
        int Count { get; }
    }

    public interface COMAddIn
    {
        string ProgId { get; }
        string Description { get; set; }
        object Object { get; set; }
        bool Connect { get; set; }
    }

    /// <summary>Looks an item up as Office does: a 1-based number, or else a name.</summary>
    static class Lookup
    {
        public static T Find<T>(List<T> items, object index, Func<T, string> name)
        {
            if (index is int || index is short || index is double)
            {
                int i = Convert.ToInt32(index);
                if (i >= 1 && i <= items.Count) return items[i - 1];
            }
            else
            {
                foreach (T t in items)
                    if (string.Equals(name(t), Convert.ToString(index), StringComparison.OrdinalIgnoreCase)) return t;
            }
            throw new COMException("The parameter is incorrect.", unchecked((int)0x80070057));
        }
    }

    public class CommandBarsClass : CommandBars
    {
        internal readonly List<CommandBar> bars = new List<CommandBar>();

        public CommandBarsClass()
        {
            // Only "Worksheet Menu Bar" exists at the start; Excel holds many built-in bars, so
            // looking up another built-in name, such as "Cell", throws here.
            bars.Add(new CommandBarClass(this, "Worksheet Menu Bar", MsoBarPosition.msoBarTop) { Visible = true });
        }

        public CommandBar this[object Index] { get { return Lookup.Find(bars, Index, b => b.Name); } }
        public int Count { get { return bars.Count; } }
        public IEnumerator GetEnumerator() { return bars.ToArray().GetEnumerator(); }
        public event Action<CommandBar> PopupShown;

        public CommandBar Add([Optional] object Name, [Optional] object Position, [Optional] object MenuBar, [Optional] object Temporary)
        {
            MsoBarPosition pos = Position is MsoBarPosition || Position is int ? (MsoBarPosition)Convert.ToInt32(Position) : MsoBarPosition.msoBarTop;
            CommandBar bar = new CommandBarClass(this, Name is string ? (string)Name : "Custom " + (bars.Count + 1), pos);
            bars.Add(bar);
            return bar;
        }

        internal void RaisePopupShown(CommandBar bar)
        {
            if (PopupShown != null) PopupShown(bar);
        }
    }

    public class CommandBarClass : CommandBar
    {
        private readonly CommandBarsClass owner;

        internal CommandBarClass(CommandBarsClass owner, string name, MsoBarPosition position)
        {
            this.owner = owner;
            Name = name;
            Position = position;
            Controls = new CommandBarControlsClass(owner);
        }

        public string Name { get; set; }
        public bool Visible { get; set; }
        public MsoBarPosition Position { get; set; }
        public CommandBarControls Controls { get; private set; }

        public void ShowPopup([Optional] object x, [Optional] object y)
        {
            owner.RaisePopupShown(this);
        }
    }

    public class CommandBarControlsClass : CommandBarControls
    {
        private readonly CommandBarsClass bars;
        internal readonly List<CommandBarControl> items = new List<CommandBarControl>();

        internal CommandBarControlsClass(CommandBarsClass bars) { this.bars = bars; }

        public int Count { get { return items.Count; } }
        public CommandBarControl this[object Index] { get { return Lookup.Find(items, Index, c => c.Caption); } }
        public IEnumerator GetEnumerator() { return items.ToArray().GetEnumerator(); }

        public CommandBarControl Add([Optional] object Type, [Optional] object Id, [Optional] object Parameter, [Optional] object Before, [Optional] object Temporary)
        {
            CommandBarControlClass c;
            // Id and Temporary are ignored, and any type other than a popup gives a plain button.
            // Each call makes a fresh control, whereas Excel copies the built-in control that an
            // Id names. Before counts only when it is an int.
            if (Type is MsoControlType && (MsoControlType)Type == MsoControlType.msoControlPopup || Type is int && (int)Type == 10)
                c = new CommandBarPopupClass(this, new CommandBarClass(bars, "", MsoBarPosition.msoBarPopup));
            else
                c = new CommandBarButtonClass(this);
            if (Parameter is string) c.Parameter = (string)Parameter;
            int before = Before is int ? (int)Before : 0;
            if (before >= 1 && before <= items.Count) items.Insert(before - 1, c); else items.Add(c);
            return c;
        }
    }

    public abstract class CommandBarControlClass : CommandBarControl
    {
        private readonly CommandBarControlsClass parent;

        internal CommandBarControlClass(CommandBarControlsClass parent)
        {
            this.parent = parent;
            Visible = Enabled = true;
        }

        public string Caption { get; set; }
        public string Tag { get; set; }
        public string Parameter { get; set; }
        public bool Visible { get; set; }
        public bool Enabled { get; set; }
        public bool BeginGroup { get; set; }

        public void Delete([Optional] object Temporary)
        {
            parent.items.Remove(this);
        }
    }

    public class CommandBarButtonClass : CommandBarControlClass, CommandBarButton
    {
        internal CommandBarButtonClass(CommandBarControlsClass parent) : base(parent) { }

        public MsoButtonStyle Style { get; set; }
        public event _CommandBarButtonEvents_ClickEventHandler Click;

        public void Execute()
        {
            // Only the Click handlers run, and whatever they set in CancelDefault is dropped.
            bool cancel = false;
            if (Click != null) Click(this, ref cancel);
        }
    }

    public class CommandBarPopupClass : CommandBarControlClass, CommandBarPopup
    {
        internal CommandBarPopupClass(CommandBarControlsClass parent, CommandBar bar) : base(parent) { CommandBar = bar; }

        public CommandBarControls Controls { get { return CommandBar.Controls; } }
        public CommandBar CommandBar { get; private set; }
    }

    public class COMAddInsClass : COMAddIns
    {
        private readonly List<COMAddIn> items = new List<COMAddIn>();

        /// <summary>Stand-in only: enters an add-in in the list, as Excel does for each add-in it loads.</summary>
        public COMAddIn Add(string progId)
        {
            COMAddIn a = new COMAddInClass(progId);
            items.Add(a);
            return a;
        }

        public COMAddIn Item(object Index) { return Lookup.Find(items, Index, a => a.ProgId); }
        public int Count { get { return items.Count; } }
        public IEnumerator GetEnumerator() { return items.ToArray().GetEnumerator(); }
    }

    public class COMAddInClass : COMAddIn
    {
        internal COMAddInClass(string progId) { ProgId = progId; Description = progId; }

        public string ProgId { get; private set; }
        public string Description { get; set; }
        public object Object { get; set; }
        /// <summary>
        /// Connect only stores the flag here; in Office, setting it true loads the add-in and calls
        /// its OnConnection, and setting it false unloads it.
        /// </summary>
        public bool Connect { get; set; }
    }
}
