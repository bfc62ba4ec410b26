using System.Reflection;
using System.Windows.Forms;
using Display;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Display.Tests
{
    public class MainFormTests
    {
        static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
        }

        [Fact]
        public void StartShowsTheDevicePanelWithReadAndWriteDisabled()
        {
            using (var form = new MainForm())
            {
                form.Show();
                Application.DoEvents();

                Assert.Equal("GUI snapshot tool", form.Text);
                Assert.True(Field<GroupBox>(form, "DeviceInterfaceControl").Visible);
                Assert.False(Field<Button>(form, "Disp_ReadFromScreen").Enabled);
                Assert.False(Field<Button>(form, "Disp_WriteToScreen").Enabled);
                form.Close();
            }
        }
    }
}
