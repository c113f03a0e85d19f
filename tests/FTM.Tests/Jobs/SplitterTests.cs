/*
 * Checks the citation view's three splitters: the left index panel, the right pane and the bottom
 * tab panel. Drag fakes a press, one move and a release. A press without movement toggles a panel
 * open or closed, and a drag resizes it; each change must reach the module's settings. After the
 * first run the settings are reloaded from storage and compared, and a second run checks the
 * layout comes back. Finally every module setting is reset to its default and saved.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Windows.Forms;
using FTM.UI.SourceModule;
using Xunit;
using SourcesSettings = FTM.UI.SourceModule.Properties.Settings;

namespace FTM.Tests.Jobs
{
    /// <summary>The left, right and bottom panels: opened, closed and resized by their splitters, and kept.</summary>
    public class SplitterTests
    {
        /// <summary>Presses the mouse on the splitter at (x, y), moves it by dx to the right and dy down and releases it.</summary>
        private static void Drag(App app, SplitContainer splitter, int x, int y, int dx = 0, int dy = 0)
        {
            app.Raise(splitter, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
            app.Raise(splitter, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, x + dx, y + dy, 0));
            app.Raise(splitter, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, x + dx, y + dy, 0));
        }

        /// <summary>Every value of the program's and the workspace's settings, by name.</summary>
        private static Dictionary<string, object> Values() =>
            new ApplicationSettingsBase[] { SourcesSettings.Default, FTM.Shared.Settings.Default }
                .SelectMany(s => s.Properties.Cast<SettingsProperty>().Select(p => (s.GetType().FullName + "." + p.Name, s[p.Name])))
                .ToDictionary(v => v.Item1, v => v.Item2);

        [Fact]
        public void PanelsOpenCloseAndResizeAndComeBackAfterARestart() => Ui.Run(() =>
        {
            SourcesSettings settings = SourcesSettings.Default;
            // The sizes are kept outside the first run so the second run can compare against them.
            int leftWidth = 0, rightWidth = 0, bottomHeight = 0;
            try
            {
                App.Run(app =>
                {
                    app.OpenSources();
                    var view = app.Find<SourceCollectionView>("");
                    SplitContainer left = view.splitContainer1, right = view.splitContainer2, bottom = view.splitContainer3;

                    // A click on the left splitter collapses the index to distance 0 and marks it
                    // closed; a second click reopens it.
                    Drag(app, left, left.SplitterRectangle.X + 2, 5);
                    Assert.Equal(0, left.SplitterDistance);
                    Assert.False(settings.IsSourceIndexOpen);
                    Drag(app, left, left.SplitterRectangle.X + 2, 5);
                    Assert.True(settings.IsSourceIndexOpen);

                    // dx is 150 minus the current distance, so the splitter lands near x 150;
                    // InRange allows 10 pixels either way.
                    Drag(app, left, left.SplitterRectangle.X + 2, 300, 150 - left.SplitterDistance);
                    leftWidth = left.SplitterDistance;
                    Assert.InRange(leftWidth, 140, 160);
                    Assert.Equal(leftWidth, settings.SourceIndexSplitDistance);

                    // Moving the splitter right shrinks Panel2 by dx, so a width of 500 gives dx
                    // 150 and a new width of 350.
                    Drag(app, right, right.SplitterRectangle.X + 2, 300, right.Panel2.Width - 350);
                    rightWidth = right.Panel2.Width;
                    Assert.InRange(rightWidth, 340, 360);
                    Assert.Equal(rightWidth, settings.SourceCollectionVerticalPanelSize);

                    // Clicking near the left end of the bottom splitter closes the panel down to
                    // Panel2MinSize.
                    Drag(app, bottom, 3, bottom.SplitterRectangle.Y + 2);
                    Assert.False(settings.IsSourceBottomPanelOpen);
                    Assert.Equal(bottom.Panel2MinSize, bottom.Panel2.Height);
                    Drag(app, bottom, 3, bottom.SplitterRectangle.Y + 2);
                    Assert.True(settings.IsSourceBottomPanelOpen);

                    // Dragging down by the height minus 150 leaves the bottom panel about 150
                    // pixels high.
                    Drag(app, bottom, bottom.Width / 2, bottom.SplitterRectangle.Y + 2, 0, bottom.Panel2.Height - 150);
                    bottomHeight = bottom.Panel2.Height;
                    Assert.InRange(bottomHeight, 140, 160);
                    Assert.Equal(bottomHeight, settings.SourceBottomPanelSize);
                    Drag(app, bottom, 3, bottom.SplitterRectangle.Y + 2);
                    // With the panel closed, clicking the Notes tab must reopen it at the saved
                    // height, give or take one splitter width.
                    app.Find<Button>("tabNotes").PerformClick();
                    Assert.True(settings.IsSourceBottomPanelOpen);
                    Assert.InRange(bottom.Panel2.Height, bottomHeight - bottom.SplitterWidth, bottomHeight);

                    // The left panel is closed last, so the second run must start with it closed.
                    Drag(app, left, left.SplitterRectangle.X + 2, 5);
                    Assert.False(settings.IsSourceIndexOpen);
                });

                // A new process reads the settings from the file that closing the window saved.
                Dictionary<string, object> saved = Values();
                // Reload drops the in-memory values and reads the stored ones, so equal
                // dictionaries show that closing the window saved every value.
                settings.Reload();
                FTM.Shared.Settings.Default.Reload();
                Assert.Equal(saved, Values());
                App.Run(app =>
                {
                    app.OpenSources();
                    var view = app.Find<SourceCollectionView>("");
                    Assert.Equal(0, view.splitContainer1.SplitterDistance);
                    Assert.InRange(view.splitContainer2.Panel2.Width, rightWidth - view.splitContainer2.SplitterWidth, rightWidth);
                    Assert.InRange(view.splitContainer3.Panel2.Height, bottomHeight - view.splitContainer3.SplitterWidth, bottomHeight);

                    // Mono hands the splitter the mouse moves over its panels too: only its own tab offers to open the panel.
                    app.Raise(view.splitContainer1, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, view.splitContainer1.SplitterRectangle.Right + 60, 5, 0));
                    // A move 60 pixels right of the splitter is over a panel and must not show the
                    // hand cursor.
                    Assert.NotEqual(Cursors.Hand, view.splitContainer1.Cursor);
                    // A click reopens the left panel at the width saved before it was closed.
                    Drag(app, view.splitContainer1, view.splitContainer1.SplitterRectangle.X + 2, 5);
                    Assert.Equal(leftWidth, view.splitContainer1.SplitterDistance);
                });
            }
            finally
            {
                // Each setting is reset from its default string and saved, so the stored file does
                // not carry sizes into later tests.
                foreach (SettingsProperty property in settings.Properties)
                {
                    settings[property.Name] = TypeDescriptor(property);
                }
                settings.Save();
            }
        });

        /// <summary>
        /// The method's name hides the System.ComponentModel class, hence the full name; it
        /// converts the default string with the property type's converter.
        /// </summary>
        private static object TypeDescriptor(SettingsProperty property) =>
            System.ComponentModel.TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString((string)property.DefaultValue);
    }
}
