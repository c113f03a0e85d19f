// Stand-in for Microsoft's Composite UI Application Block (CAB) / ObjectBuilder / SCSF library,
// written from this project's callers (not Microsoft's code).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.SmartClient.Library.Workspaces;

namespace Microsoft.Practices.CompositeUI.SmartParts
{
    /// <summary>Marks a class as a smart part (a view shown in workspaces).</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class SmartPartAttribute : Attribute
    {
    }

    /// <summary>Information a workspace uses to show a smart part.</summary>
    public interface ISmartPartInfo
    {
        /// <summary>Title (a window's caption).</summary>
        string Title { get; set; }

        /// <summary>Description.</summary>
        string Description { get; set; }
    }

    /// <summary>A smart part that supplies its own smart part info.</summary>
    public interface ISmartPartInfoProvider
    {
        /// <summary>Returns the info of the requested type (e.g. WindowSmartPartInfo).</summary>
        ISmartPartInfo GetSmartPartInfo(Type smartPartInfoType);
    }

    /// <summary>A place where smart parts are shown.</summary>
    public interface IWorkspace
    {
        /// <summary>The smart parts currently held.</summary>
        ReadOnlyCollection<object> SmartParts { get; }

        /// <summary>Shows a smart part.</summary>
        void Show(object smartPart);

        /// <summary>Shows a smart part with the given info.</summary>
        void Show(object smartPart, ISmartPartInfo smartPartInfo);

        /// <summary>Brings a shown smart part to the front.</summary>
        void Activate(object smartPart);

        /// <summary>Removes a smart part (it is not disposed).</summary>
        void Close(object smartPart);
    }

    /// <summary>Arguments of workspace events.</summary>
    public class WorkspaceEventArgs : EventArgs
    {
        /// <summary>Creates the arguments for a smart part.</summary>
        public WorkspaceEventArgs(object smartPart) => SmartPart = smartPart;

        /// <summary>The smart part concerned.</summary>
        public object SmartPart { get; }
    }
}

namespace Microsoft.Practices.SmartClient.Library.Workspaces
{
    /// <summary>How a WindowWorkspace shows a smart part.</summary>
    public class WindowSmartPartInfo : ISmartPartInfo
    {
        /// <summary>Window caption.</summary>
        public string Title { get; set; }

        /// <summary>Description.</summary>
        public string Description { get; set; }

        /// <summary>Show as a modal dialog (Show returns when it closes).</summary>
        public bool Modal { get; set; }

        /// <summary>Window has a control box.</summary>
        public bool ControlBox { get; set; } = true;

        /// <summary>Window has a minimize box.</summary>
        public bool MinimizeBox { get; set; } = true;

        /// <summary>Window has a maximize box.</summary>
        public bool MaximizeBox { get; set; } = true;

        /// <summary>Window width (0 keeps the default).</summary>
        public int Width { get; set; }

        /// <summary>Window height (0 keeps the default).</summary>
        public int Height { get; set; }

        /// <summary>Further Form properties by name (AcceptButton, CancelButton, MinimumSize, FormBorderStyle, FormStartPosition, ShowInTaskBar, ShowIcon).</summary>
        public Dictionary<string, object> Keys { get; } = new Dictionary<string, object>();
    }
}

namespace Microsoft.Practices.CompositeUI.WinForms
{
    /// <summary>A control that shows smart parts docked to fill it, the last shown in front.</summary>
    public class DeckWorkspace : Control, IWorkspace
    {
        /// <summary>The smart parts currently held.</summary>
        public ReadOnlyCollection<object> SmartParts => new ReadOnlyCollection<object>(Controls.Cast<object>().ToList());

        /// <summary>Adds the smart part (a Control) docked Fill, once, shows it and brings it to front.</summary>
        public void Show(object smartPart) => Show(smartPart, null);

        /// <summary>Same as <see cref="Show(object)"/>; the info is not used by a deck.</summary>
        public void Show(object smartPart, ISmartPartInfo smartPartInfo)
        {
            Control control = AsControl(smartPart);
            if (!Controls.Contains(control))
            {
                control.Dock = DockStyle.Fill;
                Controls.Add(control);
            }
            control.Visible = true;
            control.BringToFront();
        }

        /// <summary>Brings the smart part to front.</summary>
        public void Activate(object smartPart) => AsControl(smartPart).BringToFront();

        /// <summary>Removes the smart part (not disposed).</summary>
        public void Close(object smartPart) => Controls.Remove(AsControl(smartPart));

        private static Control AsControl(object smartPart) =>
            smartPart as Control ?? throw new ArgumentException("A smart part must be a Control.", nameof(smartPart));
    }

    /// <summary>Shows each smart part in its own Form, modal or not as its WindowSmartPartInfo says.</summary>
    public class WindowWorkspace : IWorkspace
    {
        private readonly IWin32Window _owner;
        private readonly Dictionary<Control, Form> _windows = new Dictionary<Control, Form>();

        /// <summary>Creates the workspace; windows are owned by <paramref name="owner"/> (may be null).</summary>
        public WindowWorkspace(IWin32Window owner) => _owner = owner;

        /// <summary>Raised when a window holding a smart part has been shown.</summary>
        public event EventHandler<WorkspaceEventArgs> SmartPartActivated;

        /// <summary>The smart parts whose windows are open.</summary>
        public ReadOnlyCollection<object> SmartParts => new ReadOnlyCollection<object>(_windows.Keys.Cast<object>().ToList());

        /// <summary>Shows the smart part with the info it provides (ISmartPartInfoProvider) or defaults.</summary>
        public void Show(object smartPart) => Show(smartPart, null);

        /// <summary>
        /// Opens a Form holding the smart part docked Fill; a modal one returns when it closes, and the
        /// smart part is then taken out of the (disposed) form so it can be shown again.
        /// </summary>
        public void Show(object smartPart, ISmartPartInfo smartPartInfo)
        {
            Control control = smartPart as Control ?? throw new ArgumentException("A smart part must be a Control.", nameof(smartPart));
            if (_windows.TryGetValue(control, out Form open))
            {
                open.Activate();
                return;
            }

            WindowSmartPartInfo info = GetInfo(control, smartPartInfo);
            var form = new Form();
            Apply(form, info);
            control.Dock = DockStyle.Fill;
            form.Controls.Add(control);
            _windows[control] = form;
            form.Shown += (sender, e) => SmartPartActivated?.Invoke(this, new WorkspaceEventArgs(control));

            if (info.Modal)
            {
                try
                {
                    if (_owner != null) form.ShowDialog(_owner);
                    else form.ShowDialog();
                }
                finally
                {
                    Release(control, form);
                    form.Dispose();
                }
            }
            else
            {
                form.FormClosed += (sender, e) => Release(control, form); // a closed modeless form disposes itself
                if (_owner != null) form.Show(_owner);
                else form.Show();
            }
        }

        /// <summary>Activates the smart part's window.</summary>
        public void Activate(object smartPart)
        {
            if (smartPart is Control control && _windows.TryGetValue(control, out Form form)) form.Activate();
        }

        /// <summary>Closes the smart part's window (the smart part is not disposed).</summary>
        public void Close(object smartPart)
        {
            if (smartPart is Control control && _windows.TryGetValue(control, out Form form)) form.Close();
        }

        #region Helpers

        private static WindowSmartPartInfo GetInfo(Control control, ISmartPartInfo given)
        {
            ISmartPartInfo info = given
                ?? (control as ISmartPartInfoProvider)?.GetSmartPartInfo(typeof(WindowSmartPartInfo));
            return info as WindowSmartPartInfo
                ?? new WindowSmartPartInfo { Title = info?.Title, Description = info?.Description };
        }

        private static void Apply(Form form, WindowSmartPartInfo info)
        {
            form.Text = info.Title ?? string.Empty;
            form.ControlBox = info.ControlBox;
            form.MinimizeBox = info.MinimizeBox;
            form.MaximizeBox = info.MaximizeBox;
            foreach (KeyValuePair<string, object> key in info.Keys)
            {
                string name = key.Key == "FormStartPosition" ? "StartPosition" : key.Key;
                PropertyInfo property = typeof(Form).GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase)
                    ?? throw new ArgumentException($"WindowSmartPartInfo key '{key.Key}' is not a Form property.");
                property.SetValue(form, key.Value);
            }
            if (info.Width > 0) form.Width = info.Width;
            if (info.Height > 0) form.Height = info.Height;
        }

        private void Release(Control control, Form form)
        {
            _windows.Remove(control);
            if (!control.IsDisposed && control.Parent == form) form.Controls.Remove(control);
        }

        #endregion
    }
}
