/*
 * Drives ucState inside a shown host form by invoking its protected Control handlers and its
 * private menu's item-click handler through reflection, then checks location, raised events, menu
 * check marks, names and rendered pixels. A rename command blocks inside Click until its modal
 * dialog closes, so Answer must be armed first. Answer's UI timer ticks from the dialog's message
 * loop, fills the box, presses a button and records the caption. Tests run one at a time because
 * Answer picks its prompt from the process-wide Application.OpenForms.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ClassLib_RTU;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ucStateTests
{
    // A host's form holding the control, as a program that uses the library would have it.
    static Form Host(ucState uc)
    {
        var form = new Form();
        form.Controls.Add(uc);
        // Callers dispose the returned form through using, which also disposes the hosted control
        // with it.
        form.Show();
        return form;
    }

    static void Call(object target, Type owner, string method, EventArgs e)
    {
        // The lookup uses the declaring base type, where the protected method lives, and Invoke
        // still dispatches to ucState's overrides and raises its events; handler exceptions arrive
        // wrapped in TargetInvocationException.
        owner.GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, new object[] { e });
    }

    static void Mouse(ucState uc, string method, MouseButtons button, int x, int y)
    {
        // Coordinates are relative to the control, with one click and no wheel delta.
        Call(uc, typeof(Control), method, new MouseEventArgs(button, 1, x, y, 0));
    }

    static ContextMenuStrip Menu(ucState uc)
    {
        // The menu exists from construction onwards, so it can be read even from an unhosted
        // control.
        return (ContextMenuStrip)typeof(ucState).GetField("contextMenuStrip1", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(uc);
    }

    // Under Mono, PerformClick does not raise ItemClicked; a real click goes through OnItemClicked.
    static void Click(ucState uc, string item)
    {
        var menu = Menu(uc);
        // Items are looked up by their Name, not their visible text.
        Call(menu, typeof(ToolStrip), "OnItemClicked", new ToolStripItemClickedEventArgs(menu.Items[item]));
    }

    static Bitmap Draw(ucState uc)
    {
        var bmp = new Bitmap(uc.Width, uc.Height);
        uc.DrawToBitmap(bmp, new Rectangle(Point.Empty, uc.Size));
        return bmp;
    }

    /// <summary>
    /// Set from a timer tick during a blocking Click, and read after that Click returns.
    /// </summary>
    string caption;

    // Answers the next rename dialog: types text into its box and presses the button named.
    void Answer(string button, string text)
    {
        // A Windows Forms timer, so Tick runs on the UI thread inside the modal dialog's own
        // message loop.
        var timer = new Timer { Interval = 50 };
        timer.Tick += (s, e) =>
        {
            var prompt = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Controls.ContainsKey("textBox1"));
            if (prompt == null)
                return;
            // Disposed on the first match so one call answers exactly one dialog; ticks before the
            // dialog appears just return.
            timer.Dispose();
            caption = prompt.Text;
            prompt.Controls["textBox1"].Text = text;
            // Single throws unless exactly one button carries that text.
            prompt.Controls.OfType<Button>().Single(b => b.Text == button).PerformClick();
        };
        timer.Start();
    }

    [Fact]
    public void Draws_an_ellipse_or_for_the_initial_state_a_hexagon_in_its_colours()
    {
        var uc = new ucState(1) { FaceColor = Color.Yellow, EdgeColor = Color.Blue };
        using (Host(uc))
        {
            var bmp = Draw(uc);
            // The top-centre pixel lies on the ellipse outline and the one below it inside the
            // fill; the hexagon leaves that point unfilled but still covers (32,30).
            Assert.Equal(Color.Blue.ToArgb(), bmp.GetPixel(32, 0).ToArgb());
            Assert.Equal(Color.Yellow.ToArgb(), bmp.GetPixel(32, 1).ToArgb());
            uc.StateZero = true;
            bmp = Draw(uc);
            Assert.NotEqual(Color.Yellow.ToArgb(), bmp.GetPixel(32, 1).ToArgb());
            Assert.Equal(Color.Yellow.ToArgb(), bmp.GetPixel(32, 30).ToArgb());
        }
    }

    [Fact]
    public void Draws_the_name_in_red_and_no_text_for_a_null_name()
    {
        var uc = new ucState(1);
        using (Host(uc))
        {
            // Counts exact red pixels over the whole bitmap, so zero means nothing red is drawn.
            Func<int> red = () => { var bmp = Draw(uc); int n = 0; for (int x = 0; x < bmp.Width; x++) for (int y = 0; y < bmp.Height; y++) if (bmp.GetPixel(x, y).ToArgb() == Color.Red.ToArgb()) n++; return n; };
            Assert.Equal(0, red());
            uc.StateName = "S1";
            Assert.True(red() > 0);
        }
    }

    [Fact]
    public void Left_drag_moves_the_control_by_the_pointer_offset_until_any_button_is_released()
    {
        var uc = new ucState(1) { StateIndex = 4, Location = new Point(100, 100) };
        var moves = new List<int>();
        uc.StateMove += (s, e) => moves.Add(e.nodeID);
        using (Host(uc))
        {
            Mouse(uc, "OnMouseMove", MouseButtons.None, 20, 20);
            Assert.Equal(new Point(100, 100), uc.Location);
            // The offset is measured from the press point: moving to (15,13) shifts the control by
            // (5,3) to (105,103), then (12,10) adds (2,0) for (107,103), and each move raises
            // StateMove with the index.
            Mouse(uc, "OnMouseDown", MouseButtons.Left, 10, 10);
            Mouse(uc, "OnMouseMove", MouseButtons.Left, 15, 13);
            Assert.Equal(new Point(105, 103), uc.Location);
            Mouse(uc, "OnMouseMove", MouseButtons.Left, 12, 10);
            Assert.Equal(new Point(107, 103), uc.Location);
            Assert.Equal(new[] { 4, 4 }, moves);
            // A right-button release also ends the drag, so the later move with no button neither
            // moves the control nor raises StateMove.
            Mouse(uc, "OnMouseUp", MouseButtons.Right, 12, 10);
            Mouse(uc, "OnMouseMove", MouseButtons.None, 30, 30);
            Assert.Equal(new Point(107, 103), uc.Location);
            Assert.Equal(2, moves.Count);
        }
    }

    [Fact]
    public void Double_click_raises_StateTrigger_with_the_index()
    {
        var uc = new ucState(1) { StateIndex = 6 };
        int id = -1;
        uc.StateTrigger += (s, e) => id = e.nodeID;
        using (Host(uc))
            Call(uc, typeof(Control), "OnDoubleClick", EventArgs.Empty);
        Assert.Equal(6, id);
    }

    [Fact]
    public void Right_click_opens_the_menu_with_check_marks_from_the_state()
    {
        var uc = new ucState(1) { StateIndex = 4, StateZero = true };
        // Bnode equal to the state's index checks the place item; below, bnode -1 and enode 4
        // check only the revoke item.
        uc.bnode = 4;
        var menu = Menu(uc);
        Func<IEnumerable<bool>> checks = () => new[] { "toolStripMenuItemZero", "toolStripMenuItemPlaceLink", "toolStripMenuItemRevokeLink" }.Select(n => ((ToolStripMenuItem)menu.Items[n]).Checked);
        using (Host(uc))
        {
            Mouse(uc, "OnMouseDown", MouseButtons.Right, 5, 5);
            Assert.True(menu.Visible);
            Assert.Equal(new[] { true, true, false }, checks());
            // Closed so that the next right press opens it again and recomputes the checks.
            menu.Close();
            uc.StateZero = false;
            uc.bnode = -1;
            uc.enode = 4;
            Mouse(uc, "OnMouseDown", MouseButtons.Right, 5, 5);
            Assert.Equal(new[] { false, false, true }, checks());
            menu.Close();
        }
    }

    [Fact]
    public void Delete_raises_StateDelete_while_in_the_parent_then_leaves_it()
    {
        var uc = new ucState(1) { StateIndex = 3 };
        using (var form = Host(uc))
        {
            Control parentSeen = null;
            int id = -1;
            // Records the parent at event time to show removal happens after the handlers run.
            uc.StateDelete += (s, e) => { id = e.nodeID; parentSeen = uc.Parent; };
            Click(uc, "toolStripMenuItemDel");
            Assert.Equal(3, id);
            Assert.Same(form, parentSeen);
            Assert.Null(uc.Parent);
            Assert.Empty(form.Controls);
        }
    }

    [Fact]
    public void Tag_start_and_end_state_toggle_bnode_and_enode_and_raise_their_events_both_times()
    {
        var uc = new ucState(1) { StateIndex = 5 };
        var seen = new List<string>();
        uc.StatePlaceLink += (s, e) => seen.Add("bnode=" + ((ucState)s).bnode);
        uc.StateRevokeLink += (s, e) => seen.Add("enode=" + ((ucState)s).enode);
        using (Host(uc))
            foreach (var item in new[] { "toolStripMenuItemPlaceLink", "toolStripMenuItemRevokeLink", "toolStripMenuItemPlaceLink", "toolStripMenuItemRevokeLink" })
                Click(uc, item);
        // Each click toggles between the state's index and -1, and handlers already see the new
        // value: 5 then -1.
        Assert.Equal(new[] { "bnode=5", "enode=5", "bnode=-1", "enode=-1" }, seen);
    }

    [Fact]
    public void Set_initial_state_toggles_between_hexagon_and_ellipse()
    {
        var uc = new ucState(1);
        using (Host(uc))
        {
            Click(uc, "toolStripMenuItemZero");
            Assert.True(uc.StateZero);
            Click(uc, "toolStripMenuItemZero");
            Assert.False(uc.StateZero);
        }
    }

    [Fact]
    public void Rename_takes_the_text_on_OK_and_keeps_the_name_on_Cancel_or_an_empty_box()
    {
        var uc = new ucState(1) { StateName = "A" };
        using (Host(uc))
        {
            // Answer precedes each Click because Click does not return until the dialog closes.
            Answer("OK", "B");
            Click(uc, "toolStripMenuItemRen");
            Assert.Equal("B", uc.StateName);
            Assert.Equal("edit state name", caption);
            Answer("Cancel", "C");
            Click(uc, "toolStripMenuItemRen");
            // OK with an empty box behaves like Cancel, so the name stays B.
            Answer("OK", "");
            Click(uc, "toolStripMenuItemRen");
            Assert.Equal("B", uc.StateName);
        }
    }

    [Fact]
    public void Id_zero_and_the_plain_constructor_choose_Chinese_any_other_id_English()
    {
        // Item 0 is the delete command.
        Assert.Equal("删除这个状态", Menu(new ucState()).Items[0].Text);
        Assert.Equal("删除这个状态", Menu(new ucState(0)).Items[0].Text);
        Assert.Equal("delete this state", Menu(new ucState(2)).Items[0].Text);
        var uc = new ucState();
        using (Host(uc))
        {
            // The Chinese dialog's confirm button takes the role of OK.
            Answer("确认", "新");
            Click(uc, "toolStripMenuItemRen");
        }
        Assert.Equal("编辑状态名称", caption);
        Assert.Equal("新", uc.StateName);
    }

    [Fact]
    public void ShowDialog2_returns_the_edited_text_on_confirm_and_empty_on_cancel()
    {
        Answer("Yes", "x");
        // Returns the box text when the first button is pressed and an empty string for the
        // second, so an empty result cannot tell cancel from an emptied box.
        Assert.Equal("x", statePrompt.ShowDialog2("t", "l", "Yes", "No", Point.Empty, "org"));
        Answer("No", "y");
        Assert.Equal("", statePrompt.ShowDialog2("t", "l", "Yes", "No", Point.Empty, "org"));
    }
}
