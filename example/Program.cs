/*
 * Builds a form with three ucState controls, attaches a console-printing handler to each of their
 * five events, and blocks in the form's message loop until the form closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ClassLib_RTU;

// Hosts three states on a form; every event of every state prints one line.
static class Program
{
    [STAThread]
    static void Main()
    {
        Form form = new Form() { Text = "ClassLib_RTU example", ClientSize = new Size(320, 240) };
        // The plain constructor gives Chinese menu text and 1 gives English, so the first state
        // differs in language and is the only one drawn as the initial state.
        ucState[] states = new ucState[] {
            new ucState() { StateIndex = 0, StateName = "S0", StateZero = true, Location = new Point(30, 30) },
            new ucState(1) { StateIndex = 1, StateName = "S1", Location = new Point(200, 30) },
            new ucState(1) { StateIndex = 2, StateName = "S2", FaceColor = Color.SkyBlue, EdgeColor = Color.Navy, Location = new Point(120, 150) }
        };
        foreach (ucState uc in states)
        {
            uc.StateMove += (s, e) => Console.WriteLine("StateMove " + e.nodeID);
            uc.StateTrigger += (s, e) => Console.WriteLine("StateTrigger " + e.nodeID);
            uc.StateDelete += (s, e) => Console.WriteLine("StateDelete " + e.nodeID);
            // Bnode and enode are read from the sender after the menu has toggled them, so the
            // printed value is the new one, either this state's index or -1.
            uc.StatePlaceLink += (s, e) => Console.WriteLine("StatePlaceLink " + e.nodeID + " bnode=" + ((ucState)s).bnode);
            uc.StateRevokeLink += (s, e) => Console.WriteLine("StateRevokeLink " + e.nodeID + " enode=" + ((ucState)s).enode);
            form.Controls.Add(uc);
        }
        Application.Run(form);
    }
}
