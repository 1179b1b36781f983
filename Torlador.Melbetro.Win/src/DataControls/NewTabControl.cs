/*
 * Tab control whose last tab is a fixed "new" page. Selecting it inserts a fresh page before it
 * and selects that page instead.
 */
using System.Windows.Forms;

namespace Torlador.Melbetro.Win.DataControls
{
    public class NewTabControl : TabControl
    {
        private TabPage _newPage;

        public NewTabControl()
        {
            this.TabPages.Clear();
            _newPage = new TabPage("新建");
            this.TabPages.Add(_newPage);
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
        }

        protected override void OnSelecting(TabControlCancelEventArgs e)
        {
            if (e.TabPage == _newPage)
            {
                TabPage newPage = new TabPage("新页面");
                // Inserting at Count-1 keeps the "new" page last; setting SelectedTab then starts
                // a second selection for the inserted page.
                this.TabPages.Insert(TabPages.Count - 1, newPage);
                this.SelectedTab = newPage;
                return;
            }
            base.OnSelecting(e);
        }
    }
}
