using System.Reflection;
using System.Runtime.Serialization;
using BelviLix.Plugins.AutoCAD.ELMEVIK;
using BelviLix.Plugins.Models;
using Xunit;

namespace BelviLix.Plugins.Tests
{
    public class ELMEVIKShuntApplicationTests
    {
        /// <summary>
        /// The constructor cannot run under Mono: its connection module's class holds the WPF view
        /// in a field. The test takes the constructor's steps after that one, as it takes them.
        /// </summary>
        [Fact]
        public void CustomerDataNamesELMEVIKThePluginTheAssemblyTitleAndTheLogo()
        {
            ELMEVIKShuntApplication application = (ELMEVIKShuntApplication)FormatterServices.GetUninitializedObject(typeof(ELMEVIKShuntApplication));
            application.PluginVersion = application.GetAssemblyPluginVersion();
            application.AppName = application.GetAssemblyTitle();
            typeof(ELMEVIKShuntApplication).GetMethod("SetCustomerData", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(application, null);

            Assert.Equal("ELMEVIK", application.CustomerData.Customer);
            Assert.Equal("ELMEVIK BelviLix Plugin for AutoCAD", application.CustomerData.XRecordApplicationName);
            Assert.Equal("ELMEVIK Shunt Plugin", application.CustomerData.ApplicationName);
            Assert.Equal(32, application.CustomerData.Logo.Width);
            Assert.Same(application.CustomerData, CustomerData.CustomerSpecificData);
        }
    }
}
