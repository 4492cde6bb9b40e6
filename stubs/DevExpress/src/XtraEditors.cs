// Stand-in for DevExpress.XtraEditors: each editor is the plain Windows Forms control it extends.
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.Controls
{
    public enum BorderStyles { Default, NoBorder, Simple, Flat, HotFlat, UltraFlat, Style3D, Office2003 }
}

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItem : Component, ISupportInitialize
    {
        public string Name { get; set; } = "";
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class RepositoryItemProgressBar : RepositoryItem
    {
        public int Minimum { get; set; }
    }

    /// <summary>The settings of a MemoEdit, passed on to its TextBox.</summary>
    public class RepositoryItemMemoEdit : RepositoryItem
    {
        private readonly TextBox m_Owner;

        public RepositoryItemMemoEdit(TextBox owner)
        {
            m_Owner = owner;
        }

        public BorderStyles BorderStyle
        {
            get { return m_Owner.BorderStyle == System.Windows.Forms.BorderStyle.None ? BorderStyles.NoBorder : BorderStyles.Default; }
            // Each style but NoBorder becomes Fixed3D here and reads back as Default, whereas
            // DevExpress keeps and draws each style.
            set { m_Owner.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.Fixed3D; }
        }

        public bool ReadOnly
        {
            get { return m_Owner.ReadOnly; }
            set { m_Owner.ReadOnly = value; }
        }

        public ScrollBars ScrollBars
        {
            get { return m_Owner.ScrollBars; }
            set { m_Owner.ScrollBars = value; }
        }
    }
}

namespace DevExpress.XtraEditors
{
    public enum SplitPanelVisibility { Both, Panel1, Panel2 }

    public enum LabelAutoSizeMode { Default, None, Horizontal, Vertical }

    public class XtraForm : Form
    {
    }

    public class SimpleButton : Button
    {
        public SimpleButton()
        {
            // Mono draws no caption on a button lower than 22 pixels; the designer makes them 20.
            MinimumSize = new System.Drawing.Size(0, 22);
        }

        /// <summary>
        /// Held but never applied here; in DevExpress a style controller sets the button's look.
        /// </summary>
        public object StyleController { get; set; }
    }

    public class LabelControl : Label
    {
        public LabelControl()
        {
            Appearance = new AppearanceObject(this);
        }

        public AppearanceObject Appearance { get; }

        /// <summary>
        /// Only stored, it never resizes the label here, whereas a DevExpress LabelControl sizes
        /// itself by this mode.
        /// </summary>
        public LabelAutoSizeMode AutoSizeMode { get; set; }
    }

    public class PanelControl : Panel, ISupportInitialize
    {
        public new BorderStyles BorderStyle
        {
            get { return base.BorderStyle == System.Windows.Forms.BorderStyle.None ? BorderStyles.NoBorder : BorderStyles.Default; }
            // Same mapping with FixedSingle: Simple, Flat and the rest read back as Default,
            // unlike DevExpress.
            set { base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle; }
        }

        public void BeginInit() { }
        public void EndInit() { }
    }

    public class MemoEdit : TextBox, ISupportInitialize
    {
        public MemoEdit()
        {
            Multiline = true;
            Properties = new RepositoryItemMemoEdit(this);
        }

        public RepositoryItemMemoEdit Properties { get; }

        public object MenuManager { get; set; }

        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>One side of a SplitContainerControl: a panel filling the splitter's own panel.</summary>
    public class SplitGroupPanel : Panel, ISupportInitialize
    {
        public SplitGroupPanel()
        {
            Dock = DockStyle.Fill;
            Appearance = new AppearanceObject(this);
        }

        public AppearanceObject Appearance { get; }

        public void BeginInit() { }
        public void EndInit() { }
    }

    public class SplitContainerControl : SplitContainer, ISupportInitialize
    {
        public SplitContainerControl()
        {
            base.Panel1.Controls.Add(Panel1);
            base.Panel2.Controls.Add(Panel2);
        }

        public new SplitGroupPanel Panel1 { get; } = new SplitGroupPanel();
        public new SplitGroupPanel Panel2 { get; } = new SplitGroupPanel();

        public SplitPanelVisibility PanelVisibility
        {
            get { return Panel1Collapsed ? SplitPanelVisibility.Panel2 : Panel2Collapsed ? SplitPanelVisibility.Panel1 : SplitPanelVisibility.Both; }
            set
            {
                Panel1Collapsed = value == SplitPanelVisibility.Panel2;
                Panel2Collapsed = value == SplitPanelVisibility.Panel1;
            }
        }

        void ISupportInitialize.BeginInit() { }
        void ISupportInitialize.EndInit() { }
    }

    /// <summary>The list's items; the image index is taken and not drawn.</summary>
    public class ImageListBoxItemCollection
    {
        private readonly ListBox.ObjectCollection m_Items;

        public ImageListBoxItemCollection(ListBox.ObjectCollection items)
        {
            m_Items = items;
        }

        public int Add(object value, int imageIndex)
        {
            return m_Items.Add(value);
        }

        public void Clear()
        {
            m_Items.Clear();
        }

        public int Count
        {
            get { return m_Items.Count; }
        }
    }

    public class ImageListBoxControl : ListBox, ISupportInitialize
    {
        public ImageListBoxControl()
        {
            Appearance = new AppearanceObject(this);
            Items = new ImageListBoxItemCollection(base.Items);
        }

        public AppearanceObject Appearance { get; }

        public new ImageListBoxItemCollection Items { get; }

        public int ItemCount
        {
            get { return base.Items.Count; }
        }

        public new BorderStyles BorderStyle
        {
            get { return base.BorderStyle == System.Windows.Forms.BorderStyle.None ? BorderStyles.NoBorder : BorderStyles.Default; }
            set { base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.Fixed3D; }
        }

        public void BeginInit() { }
        public void EndInit() { }
    }
}
