using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using Garnetra.SmartClient.Business.Navigation.Model;
using Garnetra.SmartClient.Foundational.Output.Interface.Services;
using Garnetra.SmartClient.Utility.Common.General.Constants;
using Xunit;
using static Business.Navigation.Tests.Host;

namespace Business.Navigation.Tests
{
    public class JobTests : HostTest
    {
        [Fact]
        public void Start_FillsMenuDocksViewsAndOpensDemoDatabase()
        {
            var menu = Ui.Get(() => ((RibbonControl)Root.Items["MainRibbonControl"]).ApplicationMenu.ItemLinks.Select(l => l.Item.Caption).ToList());
            Assert.Contains("Create New Database", menu);
            Assert.Contains("Exit", menu);
            Assert.Equal(7, menu.Count);
            Assert.NotNull(OutputView);
            Assert.Equal(DatabaseStrings.DemoDatabaseFileInfo.FullName, StartedWith);
            Assert.EndsWith("Database: " + StartedWith, StartTitle);
        }
    }
}
