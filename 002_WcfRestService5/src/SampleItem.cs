/*
 * A plain data holder that pairs an integer identifier with a string value.
 */
using System.ServiceModel;

namespace WcfRestService5
{
    public class SampleItem
    {
        public int Id { get; set; }
 
        public string StringValue { get; set; }
    }
}
