using System.Drawing;

namespace BelviLix.Plugins.Models
{
    /// <summary>
    /// What a customer's plugin is called and where it keeps its data in drawings. The last record
    /// created is kept as CustomerSpecificData for the services that have no plugin at hand.
    /// </summary>
    public class CustomerData
    {
        public static CustomerData CustomerSpecificData { get; private set; }

        public string Customer { get; set; }

        public string ApplicationName { get; set; }

        public string ModuleName { get; set; }

        public string ManufacturerId { get; set; }

        public string XRecordApplicationName { get; set; }

        public string XRecordVariableName { get; set; }

        public Bitmap Logo { get; set; }

        public bool SupportMcDatabaseProducts { get; set; }

        public static CustomerData CreateCustomerData(string customer, string pluginName)
        {
            CustomerSpecificData = new CustomerData
            {
                Customer = customer,
                ApplicationName = pluginName,
                ModuleName = customer,
                XRecordApplicationName = pluginName,
                XRecordVariableName = "productAsXML"
            };
            return CustomerSpecificData;
        }
    }
}
