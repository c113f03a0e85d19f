using System.Configuration;
using System.Windows.Forms;
using FTM.UI.SourceModule;
using Xunit;
using SourcesSettings = FTM.UI.SourceModule.Properties.Settings;

namespace FTM.Tests.Jobs
{
    /// <summary>The left, right and bottom panels: opened, closed and resized by their splitters, and kept.</summary>
    public class SplitterTests
    {
        /// <summary>Presses the mouse on the splitter at (x, y), moves it by dx to the right and releases it.</summary>
        private static void Drag(App app, SplitContainer splitter, int x, int y, int dx = 0)
        {
            app.Raise(splitter, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
            app.Raise(splitter, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, x + dx, y, 0));
            app.Raise(splitter, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, x + dx, y, 0));
        }

        [Fact]
        public void PanelsOpenCloseAndResizeAndComeBackAfterARestart() => Ui.Run(() =>
        {
            SourcesSettings settings = SourcesSettings.Default;
            int leftWidth = 0, rightWidth = 0;
            try
            {
                App.Run(app =>
                {
                    app.OpenSources();
                    var view = app.Find<SourceCollectionView>("");
                    SplitContainer left = view.splitContainer1, right = view.splitContainer2, bottom = view.splitContainer3;

                    Drag(app, left, left.SplitterRectangle.X + 2, 5);
                    Assert.Equal(0, left.SplitterDistance);
                    Assert.False(settings.IsSourceIndexOpen);
                    Drag(app, left, left.SplitterRectangle.X + 2, 5);
                    Assert.True(settings.IsSourceIndexOpen);

                    Drag(app, left, left.SplitterRectangle.X + 2, 300, 150 - left.SplitterDistance);
                    leftWidth = left.SplitterDistance;
                    Assert.InRange(leftWidth, 140, 160);
                    Assert.Equal(leftWidth, settings.SourceIndexSplitDistance);

                    Drag(app, right, right.SplitterRectangle.X + 2, 300, right.Panel2.Width - 350);
                    rightWidth = right.Panel2.Width;
                    Assert.InRange(rightWidth, 340, 360);
                    Assert.Equal(rightWidth, settings.SourceCollectionVerticalPanelSize);

                    Drag(app, bottom, 3, bottom.SplitterRectangle.Y + 2);
                    Assert.False(settings.IsSourceBottomPanelOpen);
                    Assert.Equal(bottom.Panel2MinSize, bottom.Panel2.Height);
                });

                settings.Reload();
                App.Run(app =>
                {
                    app.OpenSources();
                    var view = app.Find<SourceCollectionView>("");
                    Assert.Equal(leftWidth, view.splitContainer1.SplitterDistance);
                    Assert.InRange(view.splitContainer2.Panel2.Width, rightWidth - view.splitContainer2.SplitterWidth, rightWidth);
                    Assert.Equal(view.splitContainer3.Panel2MinSize, view.splitContainer3.Panel2.Height);
                });
            }
            finally
            {
                foreach (SettingsProperty property in settings.Properties)
                {
                    settings[property.Name] = TypeDescriptor(property);
                }
                settings.Save();
            }
        });

        private static object TypeDescriptor(SettingsProperty property) =>
            System.ComponentModel.TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString((string)property.DefaultValue);
    }
}
