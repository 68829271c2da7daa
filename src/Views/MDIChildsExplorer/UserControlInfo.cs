/*
 * Pairs a WinForms UserControl with a text string; both auto-properties start null and accept any
 * value.
 */
using System.Windows.Forms;

namespace Garnetra.SmartClient.Business.Navigation.Views.MDIChildsExplorer
{
    public class UserControlInfo
    {
        public UserControl UserControl
        {
            get;
            set;
        }

        public string Text
        {
            get;
            set;
        }
    }
}
