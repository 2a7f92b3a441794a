/*
 * Shows one state of a state diagram as a draggable Windows Forms control, drawn as an ellipse or,
 * when marked initial, as a hexagon, with its name centred in red. Dragging with the left button
 * moves the control inside its parent and raises StateMove. A right click opens a context menu
 * whose check marks come from the zero flag and the bnode/enode tags; its items delete, tag,
 * toggle or rename the state. Each change is reported through events carrying stateEventArgs built
 * from the control's index. statePrompt supplies the modal rename dialog, and the resource class
 * lazily builds one shared ResourceManager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace ClassLib_RTU
{
    public class ucState : UserControl
    {
        /// <summary>
        /// Changing either colour through its property repaints at once, since OnPaint reads these
        /// fields directly.
        /// </summary>
        private Color cEdgeColor = Color.Black;
        private Color cFaceColor = Color.ForestGreen;
        public Color EdgeColor
        {
            get { return cEdgeColor; }
            set { cEdgeColor = value; this.Invalidate(); }
        }
        public Color FaceColor
        {
            get { return cFaceColor; }
            set { cFaceColor = value; this.Invalidate(); }
        }
        /// <summary>
        /// CCode is stored but never drawn, so its setter does not invalidate.
        /// </summary>
        private string szCode;
        public string CCode
        {
            get { return szCode; }
            set { szCode = value; }
        }
        private string szName;
        public string StateName
        {
            get { return szName; }
            set { this.szName = value; this.Invalidate(); }
        }
        /// <summary>
        /// Every raised event carries this value as both nodeID and nextID.
        /// </summary>
        public int index;
        public int StateIndex
        {
            get { return index; }
            set { this.index = value; }
        }
        /// <summary>
        /// True makes OnPaint draw a hexagon instead of an ellipse.
        /// </summary>
        private bool bsZero;
        public bool StateZero
        {
            get { return bsZero; }
            set { bsZero = value; this.Invalidate();}
        }
        /// <summary>
        /// The left-button grab point in client coordinates; MouseMove measures drag offsets
        /// against it.
        /// </summary>
        private Point p0;
        private bool  leftclicked = false;
        /// <summary>
        /// -1 means untagged; when tagged, each holds the StateIndex it was set from.
        /// </summary>
        public int bnode = -1;
        public int enode = -1;

        private System.ComponentModel.IContainer components = null;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem toolStripMenuItemDel;
        private ToolStripMenuItem toolStripMenuItemPlaceLink;
        private ToolStripMenuItem toolStripMenuItemRevokeLink;
        private ToolStripMenuItem toolStripMenuItemZero;
        private ToolStripMenuItem toolStripMenuItemRen;


        public ucState()
        {
            InitializeComponent();
            // langID is still 0 when this runs, so a parameterless construction always starts with
            // the id-0 captions.
            ucLang(langID);
        }
        public ucState(int id)
        {
            // InitializeComponent must come first, because ucLang writes into menu items that it
            // creates.
            InitializeComponent();
            ucLang(id);
        }
        private int langID;
        /// <summary>
        /// Id 0 selects the first caption set; any other id selects the English set. The stored id
        /// also picks the rename dialog's language.
        /// </summary>
        public void ucLang(int id)
        {
            langID = id;
            if (id == 0)
            {
                toolStripMenuItemDel.Text = "删除这个状态";
                toolStripMenuItemPlaceLink.Text = "路径起始点";
                toolStripMenuItemRevokeLink.Text = "路径终结点";
                toolStripMenuItemZero.Text = "设置初始状态";
                toolStripMenuItemZero.ToolTipText = "设置或清除该状态为初始状态";
                toolStripMenuItemRen.Text = "编辑状态名称";
            }
            else
            {
                toolStripMenuItemDel.Text = "delete this state";
                toolStripMenuItemPlaceLink.Text = "tag start state";
                toolStripMenuItemRevokeLink.Text = "tag end state";
                toolStripMenuItemZero.Text = "set initial state";
                toolStripMenuItemZero.ToolTipText = "set or clear this state as initial state";
                toolStripMenuItemRen.Text = "edit state name";
            }
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            // The Pen and both brushes are created on every paint and disposed before it returns.
            Pen pen = new Pen(cEdgeColor, 1);
            Brush brush = new SolidBrush(cFaceColor);
            Rectangle rect = this.ClientRectangle;
            // The shape fills the whole client area. With the default 65 by 61 size the radii are
            // 32 and 30 and the centre is (32, 30).
            int radius_x = rect.Width / 2;
            int radius_y = rect.Height / 2;
            int center_x = rect.X + radius_x;
            int center_y = rect.Y + radius_y;

            Point[] points = new Point[6];   // 数组存放六边形顶点

            if (!bsZero)
            {
                e.Graphics.FillEllipse(brush, rect);
                e.Graphics.DrawEllipse(pen, rect);
            }
            else
            {
                // Vertices sit every 60 degrees from the rightmost point, stretched to the radii.
                // With the default size, i = 0 gives (64, 30) and i = 1 gives about (48, 56).
                for (int i = 0; i < 6; i++)
                {
                    points[i].X = (int)(center_x + radius_x * Math.Cos(2 * 3.1416 * i / 6) + 0.5);
                    points[i].Y = (int)(center_y + radius_y * Math.Sin(2 * 3.1416 * i / 6) + 0.5);
                }
                e.Graphics.FillPolygon(brush, points);
                e.Graphics.DrawPolygon(pen, points);
            }
            //文字居中绘制
            if (szName != null)
            {
                // The face brush is swapped for a red one for the text; the final Dispose then
                // releases whichever brush is current.
                brush.Dispose();
                brush = new SolidBrush(Color.Red);
                StringFormat strFmt = new StringFormat();
                strFmt.Alignment = StringAlignment.Center;
                strFmt.LineAlignment = StringAlignment.Center;
                e.Graphics.DrawString(szName, SystemFonts.DefaultFont, brush, rect, strFmt);
                strFmt.Dispose();
            }
            pen.Dispose();
            brush.Dispose();
            return;
        }

        private void ucState_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                p0.X = e.X;
                p0.Y = e.Y;
                leftclicked = true;
            }
            else if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {
                // The check marks are refreshed from the current state before each menu display,
                // so they are never stale.
                toolStripMenuItemZero.Checked = bsZero;
                if (bnode >= 0)
                    toolStripMenuItemPlaceLink.Checked = true;
                else
                    toolStripMenuItemPlaceLink.Checked = false;
                if (enode >= 0)
                    toolStripMenuItemRevokeLink.Checked = true;
                else
                    toolStripMenuItemRevokeLink.Checked = false;
                contextMenuStrip1.Show(this,e.Location);
            }
            return ;
        }
        private void ucState_MouseMove(object sender, MouseEventArgs e)
        {
            if (leftclicked)
            {
                // e.X and e.Y are relative to the control, which is itself moving. Shifting Left
                // and Top by the offset from p0 keeps the same point under the cursor. For
                // example, a grab at (10, 10) and a move to (15, 8) shifts the control 5 right and
                // 2 up.
                this.Left += e.X - p0.X;
                this.Top += e.Y - p0.Y;
                // StateMove fires on every mouse move while the button is held, so a handler can
                // redraw attached links as the control travels.
                if (StateMove != null)
                    StateMove(this, new stateEventArgs(index));
            }
            return ;
        }


        private void ucState_MouseUp(object sender, MouseEventArgs e)
        {
            // Any button release ends the drag, including a right-button release.
            leftclicked = false;
            return;
        }
        private void ucState_DoubleClick(object sender, EventArgs e)
        {
            if (StateTrigger != null)
                StateTrigger(this,new stateEventArgs(index));
        }
        /// <summary>
        /// Items are matched by their Name, not their Text, so changing captions in ucLang does not
        /// affect dispatch.
        /// </summary>
        private void contextMenuStrip1_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (e.ClickedItem.Name == "toolStripMenuItemDel")
            {
                // The event is raised while the control is still in its parent's Controls
                // collection.
                if (StateDelete != null)
                    StateDelete(this,new stateEventArgs(index));
                this.Parent.Controls.Remove(this);
            }
            else if (e.ClickedItem.Name == "toolStripMenuItemPlaceLink")
            {
                // Each click toggles bnode between -1 and StateIndex. The event fires in both
                // directions, so handlers must read bnode to learn which way it went.
                if (bnode == -1)
                    bnode = StateIndex;
                else
                    bnode = -1;
                if (StatePlaceLink != null)
                    StatePlaceLink(this,new stateEventArgs(index));
            }
            else if (e.ClickedItem.Name == "toolStripMenuItemRevokeLink")
            {
                // This toggles enode the same way as bnode, and StateRevokeLink fires on both set
                // and clear.
                if (enode == -1)
                    enode = StateIndex;
                else
                    enode = -1;
                if (StateRevokeLink != null)
                    StateRevokeLink(this,new stateEventArgs(index));
            }
            else if (e.ClickedItem.Name == "toolStripMenuItemZero")
            {
                // The item also has CheckOnClick, but its check mark is overwritten from bsZero at
                // the next right click.
                bsZero = !bsZero;
                this.Invalidate();
            }
            else if (e.ClickedItem.Name == "toolStripMenuItemRen")
            {
                String szResult;
                if (langID == 0)
                    szResult = statePrompt.ShowDialog2("编辑状态名称", "状态名称:", "确认", "取消", this.Location, StateName);
                else
                    szResult = statePrompt.ShowDialog2("edit state name", "name:", "OK", "Cancel", this.Location, StateName);
                // ShowDialog2 returns an empty string both on cancel and on an emptied text box,
                // so a state can never be renamed to an empty name.
                if (szResult != "")
                {
                    StateName = szResult ;
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// The components container owns the context menu, so disposing it also releases the menu.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the menu, wires the mouse, double-click and menu handlers, and sets a transparent
        /// background over a default 65 by 61 size.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItemDel = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemPlaceLink = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemRevokeLink = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemZero = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemRen = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemDel,
            this.toolStripMenuItemPlaceLink,
            this.toolStripMenuItemRevokeLink,
            this.toolStripMenuItemZero,
            this.toolStripMenuItemRen});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(143, 114);
            this.contextMenuStrip1.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.contextMenuStrip1_ItemClicked);
            // 
            // toolStripMenuItemDel
            // 
            this.toolStripMenuItemDel.Name = "toolStripMenuItemDel";
            this.toolStripMenuItemDel.Size = new System.Drawing.Size(142, 22);
            this.toolStripMenuItemDel.Text = "删除这个状态";
            // 
            // toolStripMenuItemPlaceLink
            // 
            this.toolStripMenuItemPlaceLink.Name = "toolStripMenuItemPlaceLink";
            this.toolStripMenuItemPlaceLink.Size = new System.Drawing.Size(142, 22);
            this.toolStripMenuItemPlaceLink.Text = "路径起始点";
            // 
            // toolStripMenuItemRevokeLink
            // 
            this.toolStripMenuItemRevokeLink.Name = "toolStripMenuItemRevokeLink";
            this.toolStripMenuItemRevokeLink.Size = new System.Drawing.Size(142, 22);
            this.toolStripMenuItemRevokeLink.Text = "路径终结点";
            // 
            // toolStripMenuItemZero
            // 
            this.toolStripMenuItemZero.AutoToolTip = true;
            this.toolStripMenuItemZero.CheckOnClick = true;
            this.toolStripMenuItemZero.Name = "toolStripMenuItemZero";
            this.toolStripMenuItemZero.Size = new System.Drawing.Size(142, 22);
            this.toolStripMenuItemZero.Text = "设置初始状态";
            this.toolStripMenuItemZero.ToolTipText = "设置或清除该状态为初始状态";
            // 
            // toolStripMenuItemRen
            // 
            this.toolStripMenuItemRen.Name = "toolStripMenuItemRen";
            this.toolStripMenuItemRen.Size = new System.Drawing.Size(142, 22);
            this.toolStripMenuItemRen.Text = "编辑状态名称";
            // 
            // ucState
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Name = "ucState";
            this.Size = new System.Drawing.Size(65, 61);
            this.DoubleClick += new System.EventHandler(this.ucState_DoubleClick);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ucState_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ucState_MouseMove);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ucState_MouseUp);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Each of these events is raised only when a handler is attached, and always with
        /// stateEventArgs(index).
        /// </summary>
        public event stateEventHandler StateDelete;
        public event stateEventHandler StatePlaceLink;
        public event stateEventHandler StateRevokeLink;
        public event stateEventHandler StateMove;
        public event stateEventHandler StateTrigger;
        public delegate void stateEventHandler(object sender,stateEventArgs e);
    }

    /// <summary>
    /// Builds a small modal form on the fly for editing a single line of text.
    /// </summary>
    public static class statePrompt
    {
        /// <summary>
        /// Opens at pt with caption as the title, s1 as the label, s2 on the confirm button and s3
        /// on the cancel button. It returns the edited text only after a confirm and an empty
        /// string otherwise. Closing the window from its title bar leaves update at 0 and counts as
        /// a cancel.
        /// </summary>
        public static string ShowDialog2(string caption, string s1, string s2, string s3, System.Drawing.Point pt, string org) 
        {
            int update=0;
            Form prompt = new Form()
            {
                Location = pt,
                Width = 280,
                Height = 172,
                Text = caption
            };
            Label label = new Label() { Location = new System.Drawing.Point(47, 27), Size = new System.Drawing.Size(60, 12), Text = s1 };
            TextBox textBox = new TextBox() { Location = new System.Drawing.Point(110, 24), Size = new System.Drawing.Size(80, 21),Name= "textBox1", Text=org };
            Button confirmation = new Button() { Location = new System.Drawing.Point(173, 103), Size = new System.Drawing.Size(46, 23), Text = s2 };
            Button cancel = new Button() { Location = new System.Drawing.Point(85, 103), Size = new System.Drawing.Size(56, 23), Text = s3 };
            confirmation.Click += new EventHandler((sender,e)=> {
                update = 1;
                prompt.Close();
            });
            cancel.Click += new EventHandler((sender, e) => { 
                update = 0;
                prompt.Close(); });
            prompt.Controls.Add(confirmation);
            prompt.Controls.Add(cancel);
            prompt.Controls.Add(label);
            prompt.Controls.Add(textBox);
            prompt.ShowDialog();
            // The text is read before Dispose, because the text box is disposed together with the
            // form.
            string text = textBox.Text;
            prompt.Dispose();
            if (update == 1)
                return text;
            else
                return "";
        }
    }
    /// <summary>
    /// Carries two node ids; the single-argument constructor sets both to the same value, and the
    /// parameterless one leaves both at 0.
    /// </summary>
    public class stateEventArgs : EventArgs
    {
        private int idnode;
        public int nodeID
        {
            get { return idnode; }
            set { idnode = value; }
        }
        private int inext;
        public int nextID
        {
            get { return inext; }
            set { inext = value; }
        }
        public stateEventArgs (int inode)
        {
            idnode = inode;
            inext = inode;
        }
        public stateEventArgs (int inode,int next)
        {
            idnode = inode;
            inext = next;
        }
        public stateEventArgs()
        {}
    }
    namespace Properties {
    
    
        /// <summary>
        ///   一个强类型的资源类，用于查找本地化的字符串等。
        /// </summary>
        // 此类是由 StronglyTypedResourceBuilder
        // 类通过类似于 ResGen 或 Visual Studio 的工具自动生成的。
        // 若要添加或移除成员，请编辑 .ResX 文件，然后重新运行 ResGen
        // (以 /str 作为命令选项)，或重新生成 VS 项目。
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
        internal class Resources {
            
            /// <summary>
            /// Created lazily on first access to ResourceManager and reused afterwards.
            /// </summary>
            private static global::System.Resources.ResourceManager resourceMan;
            
            /// <summary>
            /// Stays null until assigned through Culture.
            /// </summary>
            private static global::System.Globalization.CultureInfo resourceCulture;
            
            [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
            internal Resources() {
            }
            
            /// <summary>
            ///   返回此类使用的缓存的 ResourceManager 实例。
            /// </summary>
            [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
            internal static global::System.Resources.ResourceManager ResourceManager {
                get {
                    // There is no locking, so two threads racing here may each build a manager,
                    // and the last assignment is the one kept.
                    if ((resourceMan == null)) {
                        global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ClassLib_RTU.Properties.Resources", typeof(Resources).Assembly);
                        resourceMan = temp;
                    }
                    return resourceMan;
                }
            }
            
            /// <summary>
            ///   使用此强类型资源类，为所有资源查找
            ///   重写当前线程的 CurrentUICulture 属性。
            /// </summary>
            [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
            internal static global::System.Globalization.CultureInfo Culture {
                get {
                    return resourceCulture;
                }
                set {
                    resourceCulture = value;
                }
            }
        }
    }
}
