// Stand-in for the host program's framework base types: controllers, presenters, message box, shortcuts, constants.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI;

namespace Garnetra.SmartClient.Infrastructure.Framework
{
    public abstract class WorkItemController
    {
        [ServiceDependency]
        public WorkItem WorkItem { get; set; }

        public virtual void Run()
        {
        }
    }

    /// <summary>A work item whose controller is built through the builder when the work item is added.</summary>
    public class ControlledWorkItem<TController> : WorkItem
    {
        public TController Controller { get; private set; }

        protected override void OnBuiltUp()
        {
            Controller = Items.AddNew<TController>();
        }
    }

    public abstract class Presenter<TView> : IDisposable
    {
        public TView View { get; set; }

        [ServiceDependency]
        public WorkItem WorkItem { get; set; }

        public virtual void OnViewReady()
        {
        }

        public virtual void OnCloseView()
        {
        }

        /// <summary>Closes the view in whichever workspace shows it.</summary>
        public void CloseView()
        {
            foreach (var workspace in WorkItem.Workspaces.All.Where(w => w.SmartParts.Contains(View)).ToList())
                workspace.Close(View);
        }

        public void Dispose()
        {
            if (WorkItem != null)
                WorkItem.Items.Remove(this);
        }
    }

    public class EventArgs<T> : EventArgs
    {
        public EventArgs(T data)
        {
            Data = data;
        }

        public T Data { get; private set; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class CaptionAttribute : Attribute
    {
        public CaptionAttribute(string caption)
        {
            Caption = caption;
        }

        public string Caption { get; private set; }
    }

    public static class EnumerableExtensions
    {
        /// <summary>Every item and its descendants, depth-first, each root before its children.</summary>
        public static IEnumerable<T> Flatten<T>(this IEnumerable<T> items, Func<T, IEnumerable<T>> children)
        {
            foreach (var item in items)
            {
                yield return item;
                foreach (var child in (children(item) ?? Enumerable.Empty<T>()).Flatten(children))
                    yield return child;
            }
        }
    }

    public static class GarnetraMessageBox
    {
        /// <summary>Set by tests only: when non-null it answers each message (by its text) and nothing is shown.</summary>
        public static Func<string, DialogResult> TestAnswer;

        /// <summary>Answers the user chose never to be asked again, per message id.</summary>
        static readonly Dictionary<Guid, DialogResult> remembered = new Dictionary<Guid, DialogResult>();

        public static DialogResult Show(string text)
        {
            return Show(text, MessageBoxButtons.OK);
        }

        public static DialogResult Show(string text, MessageBoxButtons buttons)
        {
            return Show(text, buttons, MessageBoxIcon.None);
        }

        public static DialogResult Show(string text, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return Show(text, buttons, icon, MessageBoxDefaultButton.Button1);
        }

        public static DialogResult Show(string text, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            if (TestAnswer != null)
                return TestAnswer(text);
            return MessageBox.Show(Form.ActiveForm, text, Application.ProductName, buttons, icon, defaultButton);
        }

        public static DialogResult Show(string text, MessageBoxButtons buttons, MessageBoxIcon icon, Guid neverShowAgainId)
        {
            return Show(text, buttons, icon, MessageBoxDefaultButton.Button1, neverShowAgainId);
        }

        /// <summary>Asks with a "Do not show this message again" box; a ticked answer is given again without asking.</summary>
        public static DialogResult Show(string text, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton, Guid neverShowAgainId)
        {
            DialogResult answer;
            if (remembered.TryGetValue(neverShowAgainId, out answer))
                return answer;
            if (TestAnswer != null)
                return TestAnswer(text);
            using (var form = new Form { Text = Application.ProductName, FormBorderStyle = FormBorderStyle.FixedDialog, MinimizeBox = false, MaximizeBox = false, ShowInTaskbar = false, StartPosition = FormStartPosition.CenterParent })
            {
                var icons = new Dictionary<MessageBoxIcon, Icon> { { MessageBoxIcon.Question, SystemIcons.Question }, { MessageBoxIcon.Exclamation, SystemIcons.Exclamation }, { MessageBoxIcon.Asterisk, SystemIcons.Information }, { MessageBoxIcon.Hand, SystemIcons.Error } };
                if (icons.ContainsKey(icon))
                    form.Controls.Add(new PictureBox { Image = icons[icon].ToBitmap(), Bounds = new Rectangle(12, 12, 32, 32) });
                var label = new Label { Text = text, AutoSize = true, MaximumSize = new Size(420, 0), Location = new Point(56, 18) };
                form.Controls.Add(label);
                var top = Math.Max(label.PreferredSize.Height + 18, 44) + 12;
                var check = new CheckBox { Text = "Do not show this message again", AutoSize = true, Location = new Point(56, top) };
                form.Controls.Add(check);
                var results = new Dictionary<MessageBoxButtons, DialogResult[]>
                {
                    { MessageBoxButtons.OK, new[] { DialogResult.OK } },
                    { MessageBoxButtons.OKCancel, new[] { DialogResult.OK, DialogResult.Cancel } },
                    { MessageBoxButtons.YesNo, new[] { DialogResult.Yes, DialogResult.No } },
                    { MessageBoxButtons.YesNoCancel, new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel } }
                }[buttons];
                var width = Math.Max(56 + label.PreferredSize.Width, 90 * results.Length) + 24;
                var index = Math.Min((int)defaultButton >> 8, results.Length - 1);
                for (int i = 0; i < results.Length; i++)
                {
                    var button = new Button { Text = results[i].ToString(), DialogResult = results[i], Bounds = new Rectangle(width - 90 * (results.Length - i) - 6, top + 34, 80, 26) };
                    form.Controls.Add(button);
                    if (i == index)
                        form.AcceptButton = button;
                    if (results[i] == DialogResult.Cancel || results[i] == DialogResult.No || results.Length == 1)
                        form.CancelButton = button;
                }
                form.ClientSize = new Size(width, top + 72);
                form.Shown += (s, e) => ((Control)form.AcceptButton).Focus();
                answer = form.ShowDialog(Form.ActiveForm);
                if (check.Checked)
                    remembered[neverShowAgainId] = answer;
                return answer;
            }
        }
    }

    public class ShortCutHelperService
    {
        readonly Dictionary<Keys, Action> shortcuts = new Dictionary<Keys, Action>();

        public void RegisterShortcut(Keys keys, Action action)
        {
            shortcuts[keys] = action;
        }

        public bool HandleShortcut(Keys keys)
        {
            Action action;
            if (!shortcuts.TryGetValue(keys, out action))
                return false;
            action();
            return true;
        }
    }

    public static class ShortCutHelperServiceClient
    {
        public static ShortCutHelperService Service { get; } = new ShortCutHelperService();
    }
}

namespace Garnetra.SmartClient.Infrastructure.Framework.Constants
{
    public class CommandNames
    {
    }

    public class EventTopicNames
    {
    }

    public class UIExtensionSiteNames
    {
    }

    public class WorkspaceNames
    {
    }
}

namespace Garnetra.SmartClient.Infrastructure.Framework.ApplicationEvents
{
    /// <summary>Progress of a long piece of work (topic UpdateRibbonProgressBar).</summary>
    public class ProgressEventArgs : EventArgs
    {
        public ProgressEventArgs(int progress, string text)
        {
            Progress = progress;
            Text = text;
        }

        /// <summary>Percent done, 0 to 100.</summary>
        public int Progress { get; private set; }
        public string Text { get; private set; }
    }
}
