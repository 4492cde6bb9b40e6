// Stand-in for DevExpress.XtraBars: a Bar is a StatusStrip, its items are status-strip labels.
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars
{
    public enum BarCanDockStyle { All, Bottom, Top, Left, Right, Floating, Standalone }

    public enum BarDockStyle { None, Top, Bottom, Left, Right, Standalone }

    public enum BarStaticItemSize { None, Content, Spring }

    public class ItemClickEventArgs : System.EventArgs
    {
        public ItemClickEventArgs(BarItem item)
        {
            Item = item;
        }

        public BarItem Item { get; }
    }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class BarItemImageOptions
    {
        private readonly ToolStripItem m_Owner;

        public BarItemImageOptions(ToolStripItem owner)
        {
            m_Owner = owner;
        }

        public Image Image
        {
            get { return m_Owner.Image; }
            set { m_Owner.Image = value; }
        }
    }

    public class BarItem : ToolStripStatusLabel
    {
        public BarItem()
        {
            ImageOptions = new BarItemImageOptions(this);
        }

        public int Id { get; set; }

        public string Caption
        {
            get { return Text; }
            set { Text = value; }
        }

        public BarItemImageOptions ImageOptions { get; }

        public event ItemClickEventHandler ItemClick;

        protected override void OnClick(System.EventArgs e)
        {
            base.OnClick(e);
            ItemClick?.Invoke(this, new ItemClickEventArgs(this));
        }
    }

    public class BarButtonItem : BarItem
    {
    }

    public class BarStaticItem : BarItem
    {
        public new BarStaticItemSize AutoSize
        {
            // None is not kept and reads back as Content here, whereas DevExpress returns the
            // value that was set.
            get { return Spring ? BarStaticItemSize.Spring : BarStaticItemSize.Content; }
            set { Spring = value == BarStaticItemSize.Spring; }
        }

        public BorderStyles Border { get; set; }
    }

    public class BarEditItem : BarItem
    {
        public RepositoryItem Edit { get; set; }
    }

    public class LinkPersistInfo
    {
        public LinkPersistInfo(BarItem item)
        {
            Item = item;
        }

        public BarItem Item { get; }
    }

    public class BarOptions
    {
        public bool AllowQuickCustomization { get; set; }
        public bool DrawDragBorder { get; set; }
        public bool UseWholeRow { get; set; }
    }

    public class Bar : StatusStrip
    {
        public string BarName { get; set; } = "";
        public BarCanDockStyle CanDockStyle { get; set; }
        public int DockCol { get; set; }
        public int DockRow { get; set; }

        public BarDockStyle DockStyle
        {
            get { return Dock == System.Windows.Forms.DockStyle.Top ? BarDockStyle.Top : BarDockStyle.Bottom; }
            // Every value but Top docks the strip at the bottom here, so Left, Right, None and
            // Standalone read back as Bottom; DevExpress docks a bar on each side.
            set { Dock = value == BarDockStyle.Top ? System.Windows.Forms.DockStyle.Top : System.Windows.Forms.DockStyle.Bottom; }
        }

        public List<LinkPersistInfo> LinksPersistInfo { get; } = new List<LinkPersistInfo>();
        public BarOptions OptionsBar { get; } = new BarOptions();
    }

    public class BarDockControl : Control
    {
        public BarManager Manager { get; set; }
    }

    /// <summary>Puts its bars, with their linked items, on the form when initialisation ends.</summary>
    public class BarManager : Component, ISupportInitialize
    {
        public List<Bar> Bars { get; } = new List<Bar>();
        public List<BarDockControl> DockControls { get; } = new List<BarDockControl>();
        public List<BarItem> Items { get; } = new List<BarItem>();
        public List<RepositoryItem> RepositoryItems { get; } = new List<RepositoryItem>();
        public Form Form { get; set; }
        public int MaxItemId { get; set; }
        public Bar StatusBar { get; set; }

        public BarManager(IContainer container) { container.Add(this); }

        public void BeginInit() { }

        public void EndInit()
        {
            foreach (Bar bar in Bars)
            {
                foreach (LinkPersistInfo link in bar.LinksPersistInfo)
                {
                    bar.Items.Add(link.Item);
                }
                Form?.Controls.Add(bar);
            }
        }
    }
}
