/*
 * Returns a fixed two-item list of SampleItem values as JSON on every GET. A new DataService
 * instance is made for each request, so no state is shared between calls.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.ServiceModel.Activation;
using System.Web.Security;
namespace WcfRestService5
{
    [ServiceContract,ServiceBehavior(InstanceContextMode=InstanceContextMode.PerCall),AspNetCompatibilityRequirements(RequirementsMode = AspNetCompatibilityRequirementsMode.Allowed)]
    public class DataService
    {
        /// <summary>
        /// An empty template binds this operation to the route prefix itself.
        /// </summary>
        [WebGet(UriTemplate="", ResponseFormat=WebMessageFormat.Json)]
        public List<SampleItem> GetCollection()
        {
            //假定结果
            var result = new List<SampleItem>();
            result.Add(new SampleItem() { Id = 1, StringValue = "研究生张三" });
            result.Add(new SampleItem() { Id = 2, StringValue = "大学生李四" });
            return result;
        }
    }
}
