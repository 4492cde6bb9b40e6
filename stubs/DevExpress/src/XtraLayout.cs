// Stand-in for DevExpress.XtraLayout: the layout control is a plain panel; its items show or hide their controls.
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraLayout.Utils;

namespace DevExpress.XtraLayout.Utils
{
    public enum LayoutVisibility { Always, Never, OnlyInCustomization, OnlyInRuntime }

    public enum LayoutType { Horizontal, Vertical }

    public enum LayoutMode { Regular, Flow, Table }

    public struct Padding
    {
        public Padding(int left, int right, int top, int bottom)
        {
            Left = left; Right = right; Top = top; Bottom = bottom;
        }

        public int Left { get; }
        public int Right { get; }
        public int Top { get; }
        public int Bottom { get; }
    }
}

namespace DevExpress.XtraLayout
{
    public class ColumnDefinition
    {
        public SizeType SizeType { get; set; }
        public double Width { get; set; }
    }

    public class RowDefinition
    {
        public SizeType SizeType { get; set; }
        public double Height { get; set; }
    }

    public class TableLayoutGroupOptions
    {
        public List<ColumnDefinition> ColumnDefinitions { get; } = new List<ColumnDefinition>();
        public List<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();
    }

    public class TableLayoutItemOptions
    {
        public int ColumnIndex { get; set; }
    }

    public class CustomizationFormOptions
    {
        public Rectangle DesignTimeCustomizationFormPositionAndSize { get; set; }
    }

    public class BaseLayoutItem : Component, ISupportInitialize
    {
        public string Name { get; set; } = "";
        public Point Location { get; set; }
        public Size Size { get; set; }
        public bool TextVisible { get; set; } = true;

        public void BeginInit() { }
        public void EndInit() { }
    }

    public class LayoutControlItem : BaseLayoutItem
    {
        private LayoutVisibility m_Visibility = LayoutVisibility.Always;

        /// <summary>
        /// Assigning a control does not apply the stored Visibility here, so a control set after
        /// Never keeps its own Visible; DevExpress hides it.
        /// </summary>
        public Control Control { get; set; }
        public Size TextSize { get; set; }
        public TableLayoutItemOptions OptionsTableLayoutItem { get; } = new TableLayoutItemOptions();

        /// <summary>Never hides the item's control, Always shows it.</summary>
        public LayoutVisibility Visibility
        {
            get { return m_Visibility; }
            set
            {
                m_Visibility = value;
                if (Control != null)
                {
                    // OnlyInCustomization leaves the control shown at run time here, whereas
                    // DevExpress shows such an item only while the layout is being customized.
                    Control.Visible = value != LayoutVisibility.Never;
                }
            }
        }

        public bool Visible
        {
            get { return m_Visibility != LayoutVisibility.Never; }
        }
    }

    public class LayoutControlGroup : BaseLayoutItem
    {
        public LayoutType DefaultLayoutType { get; set; }
        public FlowDirection FlowDirection { get; set; }
        public bool GroupBordersVisible { get; set; } = true;
        public List<BaseLayoutItem> Items { get; } = new List<BaseLayoutItem>();
        public LayoutMode LayoutMode { get; set; }
        public TableLayoutGroupOptions OptionsTableLayoutGroup { get; } = new TableLayoutGroupOptions();
        public Utils.Padding Padding { get; set; }
        public bool StartNewLine { get; set; }
    }

    /// <summary>Keeps its controls where the designer placed them.</summary>
    public class LayoutControl : Panel, ISupportInitialize
    {
        public LayoutControlGroup Root { get; set; }
        public CustomizationFormOptions OptionsCustomizationForm { get; } = new CustomizationFormOptions();

        public void BeginInit() { }
        public void EndInit() { }
    }
}
